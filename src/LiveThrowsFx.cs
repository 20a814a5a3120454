/*
 * Timed effect that the owning client destroys over the network once destoryTimeMax seconds have
 * passed; on other clients the counter just keeps falling.
 */
using UnityEngine;

public class LiveThrowsFx : Photon.PunBehaviour
{
    private float destoryTime;
    public float destoryTimeMax = 1f;

    // Use this for initialization
    private void Start()
    {
        destoryTime = destoryTimeMax;
    }

    // Update is called once per frame
    private void Update()
    {
        destoryTime -= Time.deltaTime;
        if (destoryTime < 0f)
            if (photonView.isMine)
            {
                destoryTime = destoryTimeMax;
                PhotonNetwork.Destroy(gameObject);
            }
    }
}
