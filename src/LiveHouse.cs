/*
 * Fades a house's ceiling to 40% alpha while the local player stands inside its trigger, and fades
 * it back to its starting colour on leaving. Both target colours are read once in Start from the
 * ceiling material.
 */
using DG.Tweening;
using UnityEngine;

public class LiveHouse : MonoBehaviour
{
    public GameObject ceiling;

    private Color defaultColor;

    private Color tColor;

    public Transform[] createPropPoints;

    // Use this for initialization
    private void Start()
    {
        defaultColor = ceiling.GetComponent<Renderer>().material.color;
        tColor = defaultColor;
        tColor.a = 0.4f;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The isMine check means only this client's own player changes what this client sees.
        if (other.tag == "Player" && other.GetComponent<PhotonView>().isMine)
            ChangeMat(false);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" && other.GetComponent<PhotonView>().isMine)
            ChangeMat(true);
    }

    private void ChangeMat(bool show)
    {
        if (show)
            ceiling.GetComponent<Renderer>().material.DOColor(defaultColor, 0.4f);
        else
            ceiling.GetComponent<Renderer>().material.DOColor(tColor, 0.4f);
    }
}
