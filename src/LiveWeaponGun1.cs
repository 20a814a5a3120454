/*
 * Hitscan gun that fires one ray per muzzle point while ammo lasts, each ray turned by random
 * recoil scaled by trigger hold time. Each ray damages the first player or building it meets, if
 * valid. Every ray tells all clients to show a tracer to the impact point or to full range.
 */
using UnityEngine;

public class LiveWeaponGun1 : LiveWeaponBase
{
    public Transform[] point;

    public override bool Shoot(float downTime)
    {
        var result = base.Shoot(downTime);
        for (var i = 0; i < point.Length; i++)
            if (bullteCountCurr > 0)
            {
                var d = shootDistance;
                var r = DirFromAngle(GetRandomRecoil() * downTime, point[i]);
                r.y = 0;
                var endPoint = r * shootDistance + point[i].position;

                Debug.DrawRay(point[i].position, r * shootDistance, Color.red, 2f);
                if (Physics.Raycast(point[i].position, r, out var hit, shootDistance,
                    ~((1 << 12) | (1 << 16))))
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

                    d = hit.distance;
                    endPoint = hit.point;
                }

                photonView.RPC("ShowBullte", PhotonTargets.All, point[i].position, endPoint, GetBulletTime(d));
                bullteCountCurr--;
            }

        return result;
    }
}
