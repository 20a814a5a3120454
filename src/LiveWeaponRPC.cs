/*
 * Holds the Photon RPC receivers on a networked weapon object. They show or hide the object,
 * destroy it over the network, refresh its level and ammo after a drop, and spawn a pooled visual
 * bullet that flies to a hit point.
 */
using UnityEngine;
using DG.Tweening;

public class LiveWeaponRPC : MonoBehaviour {

    GameObject bullte;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {

    }

    [PunRPC]
    void SetWeaponActiveRPC(bool active)
    {
        gameObject.SetActive(active);
        // On first activation a zero photonViewId is filled in from the object's PhotonView, and
        // later activations keep the stored id.
        if (GetComponent<LiveWeaponBase>() && GetComponent<LiveWeaponBase>().photonViewId == 0)
        {
            GetComponent<LiveWeaponBase>().photonViewId = GetComponent<LiveWeaponBase>().photonView.viewID;
        }
    }

    [PunRPC]
    void SetColliderActiveRPC(bool active)
    {
    }

    [PunRPC]
    public void DropWeapon(Vector3 posi,Vector3 dir,int weaponLevel,int bullteCount)
    {
        LiveWeaponBase _lwb = GetComponent<LiveWeaponBase>();
        _lwb.weaponLevel = 1;
        _lwb.bullteCountCurr = bullteCount;
    }

    [PunRPC]
    void MasterDestory()
    {
        PhotonNetwork.Destroy(gameObject);
    }

    [PunRPC]
    void PunSetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    [PunRPC]
    void ShowBullte(Vector3 createPosi, Vector3 hitPosi,float time)
    {
        // The bullet comes from LivePool rather than from a network instantiate, so each client
        // spawns its own local copy.
        GameObject _bullte = LivePool.Instance.Instantiate("Net_Other/BulletGun2", createPosi, Quaternion.identity);
        _bullte.GetComponent<LiveBullet>().bulletMove(hitPosi, time);
    }
}
