/*
 * Player-built object with synchronized health. Hits from either RPC go through BeHit, which
 * applies doubled level-scaled damage and shakes the object. At 0.01 health or below, BeHit
 * destroys the object and spawns a wood effect. The observed stream sends Health from the writer
 * and overwrites it on readers.
 */
using DG.Tweening;
using UnityEngine;

public class LivePlayerBuilding : Photon.MonoBehaviour, IPunObservable
{
    [Tooltip("血量")]
    public float Health;

    public Transform FX_point;

    [PunRPC]
    public void RPCBeHitMove(float hitValue, int weaponLevel, string shootPlayerName, Vector3 hitPosi)
    {
        BeHit(hitValue, weaponLevel, shootPlayerName);
    }

    [PunRPC]
    public void RPCBeHit(float hitValue, int weaponLevel, string shootPlayerName)
    {
        BeHit(hitValue, weaponLevel, shootPlayerName);
    }

    public void BeHit(float hitValue, int weaponLevel, string shootPlayerName)
    {
        // For example, if GetHitValue returns 10, health drops by 20.
        hitValue = LiveWeaponCalc.GetHitValue(weaponLevel, hitValue) * 2f;
        Health -= hitValue;
        transform.DOShakePosition(0.5f, 0.3f);
        if (Health <= 0.01f)
        {
            Health = 1f;
            PhotonNetwork.Destroy(gameObject);
            PhotonNetwork.Instantiate("Net_FX/FX_Wood", FX_point.position, Quaternion.identity, 0);
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
            stream.SendNext(Health);
        else
            Health = (float)stream.ReceiveNext();
    }
}
