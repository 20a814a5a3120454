/*
 * Shared data and helpers for held weapons. Shoot only reports whether ammo remains, and
 * subclasses do the firing. HitPlayer sends RPCBeHit to the target's owner with this weapon's
 * damage, its level and the shooter's nickname. The other helpers give recoil, tracer travel time,
 * reload and a yaw-relative direction.
 */
using UnityEngine;

public class LiveWeaponBase : Photon.MonoBehaviour
{
    public int photonViewId;

    public string weaponId;
    public string weaponName;
    public string weaponRemark;

    public float fieldViewHeigh;
    public float fieldViewRadius;
    public float fieldViewAngle;

    public EquipmentType equipmentType;

    public int animatorWeaponType;

    public string iconPath;

    [Tooltip("攻击动画速度")] public float attackAnimatorSpeed;

    [Tooltip("攻击间隔")] public float attackInterval;

    [Tooltip("后坐力")] public float recoilVlaue;

    public float shootDistance;

    public float hitValue;

    [Tooltip("移动速度的比例")] public float moveSpeedValue;

    public int audioIndex;

    /// <summary>
    /// Cached on the first Shoot from GetOwnerViewId. HitPlayer resolves it to find the shooter's
    /// nickname.
    /// </summary>
    protected int ownerViewId;

    protected Transform follow;

    public int bullteCountMax;

    public int bullteCountCurr;

    public int weaponLevel = 1;

    private void Awake()
    {
    }


    public virtual bool Shoot()
    {
        if (ownerViewId == 0)
            ownerViewId = GetOwnerViewId();

        var result = false;
        if (bullteCountCurr > 0) result = true;
        return result;
    }

    public virtual bool Shoot(float downTime)
    {
        // Hold time is clamped to 0..10 seconds and scaled by 0.3, so 4 s becomes 1.2.
        downTime = Mathf.Clamp(downTime, 0, 10) * 0.3f;
        return Shoot();
    }

    public float GetRandomRecoil()
    {
        float v = 0f;
        float random = Random.value;
        v = Random.Range(0.2f, 0.6f);
        // Magnitude 0.2 to 0.6 with a random sign, scaled by recoilVlaue. For example, 0.4 with
        // recoilVlaue 5 gives plus or minus 2, which DirFromAngle uses as degrees.
        v *= random > 0.5 ? 1 : -1;
        v *= recoilVlaue;
        return v;
    }

    public void OnTriggerEnter(Collider other)
    {
    }

    public bool CheckTagIsPlayer(string tag)
    {
        return tag == "Player";
    }

    public bool CheckTagIsPlayerBuilding(string tag)
    {
        return tag == "PlayerBuilding";
    }

    public virtual void HitPlayer(PhotonView otherPV)
    {
        otherPV.RPC("RPCBeHit", otherPV.owner, hitValue, weaponLevel, PhotonView.Find(ownerViewId).owner.NickName);
    }

    public virtual int GetOwnerViewId()
    {
        return photonView.viewID;
    }

    public float GetBulletTime(float distance)
    {
        // Tracers travel at 80 units per second, so 40 units take 0.5 s.
        return distance / 80f;
    }

    public bool ReloadBullte()
    {
        var canReload = false;
        if (equipmentType == EquipmentType.Gun)
        {
            bullteCountCurr = bullteCountMax;
            canReload = true;
        }
        else
        {
            canReload = false;
        }

        return canReload;
    }

    public float GetShootInterval()
    {
        return attackInterval;
    }

    public float GetAttackAnimatorSpeed()
    {
        return attackAnimatorSpeed;
    }

    public Vector3 DirFromAngle(float angleInDegrees, Transform t)
    {
        // Adds the transform's yaw, then builds a flat XZ unit vector. For a transform facing +Z,
        // 0 gives (0,0,1) and 90 gives (1,0,0).
        angleInDegrees += t.eulerAngles.y;

        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad),
            0,
            Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
    }
}
