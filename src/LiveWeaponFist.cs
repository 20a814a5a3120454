/*
 * Melee weapon whose Shoot starts a two-step strike resolved in FixedUpdate. It raycasts from
 * hit1T after 0.2 s and from hit2T 0.56 s later, hitting players owned by other clients or any
 * player building. The 0.2 s delay is set only in Start, so later swings wait 0.56 s before their
 * first check.
 */
using UnityEngine;

public class LiveWeaponFist : LiveWeaponBase
{
    public Transform hit1T;
    public Transform hit2T;

    private bool isShoot;

    private float checkDeley;
    private int checkIndex;

    private void Start()
    {
        checkDeley = 0.2f;
    }

    public override bool Shoot()
    {
        // Called only to fill the owner view id cache. The ammo result is ignored, so a fist swing
        // returns true.
        base.Shoot();

        checkIndex = 0;
        isShoot = true;
        return true;
    }

    private void Check()
    {
        Vector3 r = Vector3.zero;
        Vector3 p = Vector3.zero;
        if (checkIndex == 0)
        {
            p = hit1T.position;
            r = hit1T.forward;
        }
        else if (checkIndex == 1)
        {
            p = hit2T.position;
            r = hit2T.forward;
        }

        Debug.DrawRay(p, r * shootDistance, Color.red, 2f);
        // The mask keeps layers 12 and 16 out of the ray.
        if (Physics.Raycast(p, r, out var hit, shootDistance, ~((1 << 12) | (1 << 16))))
        {
            var hitPV = hit.collider.GetComponent<PhotonView>();
            if (CheckTagIsPlayer(hit.collider.tag) && hitPV && !hitPV.isMine)
            {
                HitPlayer(hitPV);
            }
            else if (CheckTagIsPlayerBuilding(hit.collider.tag) && hitPV)
            {
                HitPlayer(hitPV);
            }
        }
    }

    private void FixedUpdate()
    {
        if (isShoot)
            if (checkIndex <= 1)
            {
                checkDeley -= Time.fixedDeltaTime;
                if (checkDeley <= 0f)
                {
                    Check();
                    checkIndex += 1;
                    checkDeley = 0.56f;
                }
            }
    }
}
