/*
 * Throwable weapon with a fuse. ReadyShoot starts a countdown, Shoot detaches the object on every
 * client, and after a short wait the owner's FixedUpdate launches it with a velocity shaped by how
 * long the throw was held. When the countdown reaches zero, Check damages everything in range and
 * spawns a fire effect, or a smoke effect if hitValue is not positive; half a second later the
 * object is destroyed over the network. SetFollow resets all this state so the object can be held
 * again.
 */
using UnityEngine;

public class LiveWeaponThrows : LiveWeaponBase
{

    PhotonTransformView transformView;
    Rigidbody _rigidbody;

    public float forceUp = 500;
    public float forceForward = 240;
    public float countDownTimeMax = 5f;
    /// <summary>
    /// Delay between Shoot and the actual launch, counted down in FixedUpdate.
    /// </summary>
    float throwsWaitTimeMax = 0.25f;

    bool isThrows = false;
    bool isBeginThrows = false;
    bool isCheck = false;

    float countDownTime;
    float throwsWaitTime;
    /// <summary>
    /// Time.time when the hold began; the time from here to the launch sets the throw strength.
    /// </summary>
    float readyTime;

    Transform dir;

    public AudioClip audio1;

    AudioSource audioSource;

    // Use this for initialization
    void Start()
    {
        transformView = GetComponent<PhotonTransformView>();
        _rigidbody = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();
    }

    public void SetFollow(Transform f, Transform d)
    {
        follow = f;
        dir = d;
        isThrows = false;
        isBeginThrows = false;
        isCheck = false;
        countDownTime = countDownTimeMax;
        throwsWaitTime = throwsWaitTimeMax;
        readyTime = Time.time;
        // Collider and physics stay off while the weapon is held, and the trail stays hidden until
        // DropParentNull.
        GetComponent<Collider>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<TrailRenderer>().enabled = false;
    }

    public override bool Shoot()
    {
        base.Shoot();
        isThrows = true;
        if (gameObject.activeInHierarchy)
            photonView.RPC("DropParentNull", PhotonTargets.AllBuffered);
        return true;
    }

    [PunRPC]
    public void DropParentNull()
    {
        transform.parent = null;
        GetComponent<TrailRenderer>().enabled = true;
    }

    //投掷武器的延时爆炸
    public void ReadyShoot()
    {
        readyTime = Time.time;
        isBeginThrows = true;
        isCheck = false;
        countDownTime = countDownTimeMax;
    }

    public virtual void Check()
    {
        isCheck = true;
        if(hitValue > 0)
        {
            Collider[] cols = Physics.OverlapSphere(transform.position, shootDistance, -69633);
            for (int i = 0; i < cols.Length; i++)
            {
                PhotonView pv = cols[i].GetComponent<PhotonView>();
                if (pv && CheckTagIsPlayer(cols[i].tag))
                {
                    HitPlayer(pv);
                }
                else if (pv && CheckTagIsPlayerBuilding(cols[i].tag))
                {
                    HitPlayer(pv);
                }
            }
            PhotonNetwork.Instantiate("Net_FX/FX_Fire", transform.position, Quaternion.identity, 0);
            
        }
        else
        {
            PhotonNetwork.Instantiate("Net_FX/FX_Smoke", transform.position, Quaternion.identity, 0);
        }
        
    }

    public override void HitPlayer(PhotonView otherPV)
    {
        ownerViewId = GetOwnerViewId();
        //计算爆炸伤害 和距离有关

        float dis = Vector3.Distance(otherPV.transform.position, PhotonView.Find(ownerViewId).transform.position);


        // Damage falls off linearly with distance from the object whose id is ownerViewId, which
        // GetOwnerViewId makes this weapon itself. With shootDistance 5 and a target 2 away, disV
        // is 0.6 and the damage is 0.6 × hitValue; at a distance of 5 or more nothing is sent.
        float disV = (shootDistance - dis) / shootDistance;

        if (disV > 0)
        {
            float value = hitValue * disV;
            // The hit RPC goes only to the target's owner.
            otherPV.RPC("RPCBeHitMove",otherPV.owner, value, weaponLevel, PhotonView.Find(ownerViewId).owner.NickName,transform.position);
        }
    }

    void FixedUpdate()
    {
        if (photonView.isMine)
        {
            transformView.SetSynchronizedValues(_rigidbody.velocity, 0);
            if (isBeginThrows)
            {
                // The fuse counts down by the game manager's server delta rather than by
                // Time.deltaTime.
                countDownTime -= LiveGameManager.Instance.GetServerDeltaTime();
                if (countDownTime <= 0 && !isCheck)
                {
                    Check();
                }

                // Network destruction follows 0.5 s after the fuse runs out, and only while the
                // object is active.
                if (countDownTime <= -0.5 && gameObject.activeInHierarchy)
                {
                    PhotonNetwork.Destroy(gameObject);
                }

                if (isThrows)
                {
                    throwsWaitTime -= LiveGameManager.Instance.GetServerDeltaTime();
                    if (throwsWaitTime <= 0)
                    {
                        float holdTime = Time.time - readyTime;
                        // A longer hold throws flatter and farther. holdTime 1 gives forward 240
                        // and up 500, while 3.8 gives forward 912 and up about 132. Holds shorter
                        // than 0.7 s count as 0.7.
                        holdTime = Mathf.Clamp(holdTime, 0.7f, 3.8f);
                        follow = null;

                        _rigidbody.isKinematic = false;
                        GetComponent<Collider>().enabled = true;


                        Vector3 dirVelocity = dir.forward * forceForward * holdTime;
          
                        dirVelocity.y = forceUp / holdTime;
                        _rigidbody.velocity = dirVelocity;

                        isThrows = false;
                    }
                }

                if (throwsWaitTime <= 0 && !GetComponent<Collider>().enabled)
                {
                    Debug.Log("没有碰撞了");
                }

            }
        }
    }

    /// <summary>
    /// Replaces the owner lookup with this object's own view id.
    /// </summary>
    public override int GetOwnerViewId()
    {
        return photonView.viewID;
    }


    void OnCollisionEnter(Collision collision)
    {
        // Only the owner reports hits on the Obstacle layer, and the RPC plays the impact sound on
        // every client.
        if (collision.collider.gameObject.layer == LayerMask.NameToLayer("Obstacle")
            && photonView.isMine)
        {
            photonView.RPC("PlayCollisionThrowAudio", PhotonTargets.All);
        }
    }

    [PunRPC]
    void PlayCollisionThrowAudio()
    {
            audioSource.PlayOneShot(audio1);
    }




}
