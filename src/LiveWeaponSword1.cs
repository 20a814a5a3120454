/*
 * Sword weapon that, after Shoot, casts up to three rays from its holder at fixed intervals in
 * FixedUpdate and hits the first valid target. checkIndex 0, 1 and 2 aim 30 degrees to one side,
 * straight ahead, and 30 degrees to the other side. Each interval is 0.25 s divided by
 * attackAnimatorSpeed, so at speed 2 the checks come every 0.125 s.
 */
using UnityEngine;

public class LiveWeaponSword1 : LiveWeaponBase {

	// Use this for initialization
	void Start () {
        checkDeley = 0.25f / attackAnimatorSpeed;
    }

    bool isShoot = false;
    float checkDeley;

    int checkIndex;

    public override bool Shoot()
    {
        base.Shoot();
        checkIndex = 0;
        isShoot = true;
        return true;
    }

    void Check()
    {
        Transform _follow = transform.GetComponentInParent<LivePlayerAttack>().transform;
        Vector3 posi = _follow.position;
        // The ray height is fixed at world y = 2, whatever the holder's height.
        posi.y = 2f;
        Vector3 forwad = _follow.forward;

        if(checkIndex == 0)
        {
            forwad = DirFromAngle(30, _follow);
        }
        if(checkIndex == 2)
        {
            forwad = DirFromAngle(-30, _follow);
        }

        Debug.DrawRay(posi, forwad * shootDistance, Color.red, 2);
        RaycastHit _hit;
        if (Physics.Raycast(posi, forwad, out _hit, shootDistance, -69633))
        {
            PhotonView pv = _hit.collider.GetComponent<PhotonView>();
            // The holder's own players are skipped, but buildings are hit whoever owns them.
            // Either kind of hit ends the sweep, so one swing damages at most one target.
            if (pv && CheckTagIsPlayer(_hit.collider.tag) && !pv.isMine)
            {
                HitPlayer(pv);
                isShoot = false;
            }
            else if (CheckTagIsPlayerBuilding(_hit.collider.tag) && pv)
            {
                HitPlayer(pv);
                isShoot = false;
            }

        }
    }

    void FixedUpdate()
    {
        if(isShoot)
        {
            if(checkIndex <=2)
            {
                checkDeley -= Time.fixedDeltaTime;

                if (checkDeley <= 0)
                {
                    Check();
                    checkIndex++;
                    checkDeley = 0.25f / attackAnimatorSpeed;
                }
            }
            
        }
        
    }


}
