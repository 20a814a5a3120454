/*
 * Pickup lying in the world. It is removed when it touches a building, or when the local owner's
 * living player walks into it and has room for it. Removal means every client hides it through a
 * buffered RPC and the master client destroys it. A player pickup is also sent to that player's
 * owner through AddPropsControl, and a pickup sound plays for all clients.
 */
using UnityEngine;

public class LivePickupItem : Photon.MonoBehaviour
{
    public PropType type;
    public string propId;
    public int count = 1;

    private void Start()
    {
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Building" && photonView.isMine)
        {
            photonView.RPC("PunSetActive", PhotonTargets.AllBuffered, false);
            photonView.RPC("MasterDestory", PhotonTargets.MasterClient);
        }

        if (other.tag == "Player")
        {
            var pv = other.GetComponent<PhotonView>();
            if (pv != null)
                if (pv.isMine && !other.GetComponent<LivePlayerManager>().isDeath)
                {
                    // The pickup is refused for a new consumable kind beyond the stack limit, a
                    // third distinct weapon, or armour for a slot that is already filled.
                    // Returning leaves the pickup where it is.
                    if (type == PropType.consumption && !other.GetComponent<LivePropsManager>().CheckPickUp(propId))
                        return;
                    if (type == PropType.remoteWeapon &&
                        !other.GetComponent<LivePropsManager>().CheckPickUpWeapon(propId))
                        return;
                    if (type == PropType.defBody && other.GetComponent<LivePropsManager>().bodyDef != null)
                        return;
                    if (type == PropType.defHead && other.GetComponent<LivePropsManager>().headDef != null)
                        return;
                    pv.RPC("AddPropsControl", pv.owner, propId, count);
                    pv.RPC("PlayPickupAudio", PhotonTargets.All, transform.position);
                    photonView.RPC("PunSetActive", PhotonTargets.AllBuffered, false);
                    photonView.RPC("MasterDestory", PhotonTargets.MasterClient);
                }
        }
    }

    [PunRPC]
    private void MasterDestory()
    {
        PhotonNetwork.Destroy(gameObject);
    }

    [PunRPC]
    private void PunSetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
