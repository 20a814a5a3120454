/*
 * Turns the local player's attack input into weapon shots. The AttackJoystick2 touch events and
 * the AttackBtnLeft and AttackBtnRight buttons set attackTouchDown, and Update calls Attack2 every
 * frame while it stays true. Gun and Sword weapons fire repeatedly while held, limited by the
 * weapon's shot interval. Throwing weapons instead arm on touch start, move an aim marker forward
 * while held, and release on touch end, after which the current weapon is cleared. Only the
 * PhotonView owner hooks input and acts, so livePlayerManager and throwPoint stay unset on remote
 * copies.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;

public class LivePlayerAttack : Photon.PunBehaviour
{
    public string BulletName = "Bullet";

    LivePlayerManager livePlayerManager;

    /// <summary>
    /// Largest combined attack-axis magnitude seen so far. It grows in Update and is reset to zero
    /// by AttackBegin.
    /// </summary>
    float moveMaxValue;
    float upTime;
    /// <summary>
    /// Time.time when the current press began. Attack2 passes the time held since then to a gun's
    /// Shoot.
    /// </summary>
    float downTime;
    /// <summary>
    /// Time.time of the last Attack2 shot, compared with the weapon's shot interval to limit the
    /// fire rate.
    /// </summary>
    float autoAttackTime;
    float attackTime;

    /// <summary>
    /// Attack fires nothing when more than this many seconds pass between press and release.
    /// </summary>
    float maxTime = 1.5f;

    /// <summary>
    /// Records which input path fired last. Attack sets it to Joystick, and Attack2 applies the
    /// extra attackTime check whenever it is not AutoZero.
    /// </summary>
    AttackType lastAttackType;

    UnityEngine.UI.Image attackJoystickImage;

    /// <summary>
    /// True while an auto-fire weapon's button or joystick is held down.
    /// </summary>
    bool attackTouchDown;

    GameObject throwPoint;

    // Use this for initialization
    void Start()
    {


        if (photonView.isMine)
        {
            //获取攻击摇杆
            livePlayerManager = GetComponent<LivePlayerManager>();

            // Listeners are added only on the owner, so remote copies never react to this device's
            // touches.
            ETCInput.GetControlJoystick("AttackJoystick2").onTouchStart.AddListener(OnTouchStart);
            ETCInput.GetControlJoystick("AttackJoystick2").onTouchUp.AddListener(OnTouchEnd);
            // The Throw child is the aim marker for throwing weapons and starts hidden.
            throwPoint = transform.Find("Throw").gameObject;
            throwPoint.SetActive(false);
        }
    }

    void OnTouchStart()
    {
        if(CheckCanAutoType(livePlayerManager.GetCurrWeapon().equipmentType))
        {
            attackTouchDown = true;
            downTime = Time.time;
        }
        else if(livePlayerManager.GetCurrWeapon().equipmentType == EquipmentType.Throwing)
        {
            ((LiveWeaponThrows)(livePlayerManager.GetCurrWeapon())).ReadyShoot();
            throwPoint.SetActive(true);
            Vector3 posi = Vector3.zero;
            posi.x = 1;
            posi.z = 5;
            // The marker restarts at local (1, 0, 5) and is tweened forward to local z = 25 over
            // 3.5 s while the touch is held.
            throwPoint.transform.localPosition = posi;
            throwPoint.transform.DOLocalMoveZ(25, 3.5f);
        }
    }



    void OnTouchEnd()
    {
        if (CheckCanAutoType(livePlayerManager.GetCurrWeapon().equipmentType))
        {
            attackTouchDown = false;
            // The release is confirmed after a short delay, so a quick re-press keeps the attack
            // animation running.
            StartCoroutine(CheckUp());
            
        }
        else if (livePlayerManager.GetCurrWeapon().equipmentType == EquipmentType.Throwing)
        {

            livePlayerManager.GetCurrWeapon().Shoot();
            livePlayerManager._liveAnimation.PlayThrows();
            // The thrown weapon is removed from the manager 0.7 s after release.
            StartCoroutine(ChangeWeaponNull());
        }

        // Hides the marker for every weapon type, which also covers a weapon change while the
        // touch was held.
        if(throwPoint.activeInHierarchy)
        {
            throwPoint.SetActive(false);
        }
    }

    IEnumerator CheckUp()
    {
        // If attackTouchDown became true again within 0.2 s, the attack animation keeps playing.
        yield return new WaitForSeconds(0.2f); //0.2
        if (!attackTouchDown)
        {
            livePlayerManager._liveAnimation.UnPlayAttck();
        }
    }

    IEnumerator ChangeWeaponNull()
    {
        yield return new WaitForSeconds(0.7f);
        livePlayerManager.SetCurrWeapon(null);
    }

    /// <summary>
    /// Only Gun and Sword may auto-fire; every other type returns false.
    /// </summary>
    bool CheckCanAutoType(EquipmentType weaponType)//当可以长按自动连发时
    {
        bool canAuto = false;
        if (weaponType == EquipmentType.Gun || weaponType == EquipmentType.Sword)
        {
            canAuto = true;
        }

        return canAuto;
    }


    void Update()
    {
        if (photonView.isMine)
        {
            float atHor = ETCInput.GetAxis("HorizontalAttack");
            float atVer = ETCInput.GetAxis("VerticalAttack");


            // This sums the absolute axis values instead of taking the vector length, so full
            // diagonal input gives 2 rather than about 1.41.
            float moveV = Mathf.Abs(atHor) + Mathf.Abs(atVer);

            if (moveV > moveMaxValue)
            {
                moveMaxValue = moveV;
            }

            // This runs before the button checks below, so a press read in this frame first fires
            // on the next Update.
            if (attackTouchDown)
            {
                Attack2();
            }


            if (ETCInput.GetButtonDown("AttackBtnLeft"))
            {
                if (CheckCanAutoType(livePlayerManager.GetCurrWeapon().equipmentType))
                {
                    downTime = Time.time;
                    attackTouchDown = true;
                }
 
            }
            else if (ETCInput.GetButtonUp("AttackBtnLeft"))
            {
                if (CheckCanAutoType(livePlayerManager.GetCurrWeapon().equipmentType))
                {
                    attackTouchDown = false;
                    StartCoroutine(CheckUp());
                }
            }

            if (ETCInput.GetButtonDown("AttackBtnRight"))
            {
                if (CheckCanAutoType(livePlayerManager.GetCurrWeapon().equipmentType))
                {
                    downTime = Time.time;
                    attackTouchDown = true;
                }
            }
            else if (ETCInput.GetButtonUp("AttackBtnRight"))
            {
                if (CheckCanAutoType(livePlayerManager.GetCurrWeapon().equipmentType))
                {
                    attackTouchDown = false;
                    StartCoroutine(CheckUp());
                }
            }
        }
    }

    void AttackBegin()
    {
        if (photonView.isMine)
        {
            moveMaxValue = 0f;
            downTime = Time.time;
        }
    }

    void Attack2()
    {
        if (photonView.isMine)
        {
            // Fires at most one shot per interval, and only while the player is alive and
            // grounded. With a 0.3 s interval and the last shot at 10.0, a call at 10.2 returns
            // early and a call at 10.3 goes on.
            if (Time.time  - autoAttackTime < livePlayerManager.GetCurrWeapon().GetShootInterval() || livePlayerManager.isDeath || !livePlayerManager.playerIsGround)
            {
                return;
            }
            else
            {
                // Only Attack sets lastAttackType, so this extra check waits for a full interval
                // after the last joystick attack as well.
                if(lastAttackType != AttackType.AutoZero)
                {
                    if(Time.time - attackTime < livePlayerManager.GetCurrWeapon().GetShootInterval())
                    {
                        return;
                    }
                }
            }

            // The time is stamped before firing, so a failed shot that leads to a reload also
            // waits a full interval.
            autoAttackTime = Time.time;

            if (livePlayerManager.GetCurrWeapon() != null)
            {
                bool state = false;
                if (livePlayerManager.GetCurrWeapon().equipmentType == EquipmentType.Gun )
                {
                    // Guns receive the hold duration, for example 1.2 for a press at 3.0 and a
                    // shot at 4.2; swords always count as a successful shot.
                    state = livePlayerManager.GetCurrWeapon().Shoot(Time.time - downTime);
                }
                else if (livePlayerManager.GetCurrWeapon().equipmentType == EquipmentType.Sword )
                {
                    livePlayerManager.GetCurrWeapon().Shoot();
                    state = true;
                }


                if (state)
                {
                    livePlayerManager._liveAnimation.PlayAttck( livePlayerManager.GetCurrWeapon().GetAttackAnimatorSpeed());
                }
                else
                {
                    // A false result from a gun's Shoot starts a reload through the manager.
                    livePlayerManager.ReloadBullte();
                }
            }
        }
    }

    void Attack()
    {
        if (photonView.isMine)
        {
            // Single-shot path that fires on release. It is rate-limited from upTime and also
            // requires the Animator's CanAttack.
            if (Time.time - upTime < livePlayerManager.GetCurrWeapon().GetShootInterval() 
                || !livePlayerManager._liveAnimation.CanAttack()
                || livePlayerManager.isDeath
                )
            {
                return;
            }
            else
            {
                if (lastAttackType != AttackType.Joystick)
                {
                    if (Time.time - attackTime < livePlayerManager.GetCurrWeapon().GetShootInterval())
                    {
                        return;
                    }
                }
            }



            upTime = Time.time;

            // A release more than maxTime after the press updates upTime but fires nothing. For
            // example, a press at 4.0 and a release at 5.8 give 1.8 > 1.5, so there is no shot.
            if(upTime - downTime > maxTime)
            {
                return;
            }

            
            if (livePlayerManager.GetCurrWeapon() != null)
            {
                bool state = false;
                if (livePlayerManager.GetCurrWeapon().equipmentType == EquipmentType.Gun)
                {
                    state = livePlayerManager.GetCurrWeapon().Shoot();
                }

                else if (livePlayerManager.GetCurrWeapon().equipmentType == EquipmentType.Sword )
                {
                    livePlayerManager.GetCurrWeapon().Shoot();
                    state = true;
                }


                if (state)
                {
                    livePlayerManager._liveAnimation.PlayAttck(livePlayerManager.GetCurrWeapon().GetAttackAnimatorSpeed());
                }
                else
                {
                    livePlayerManager.ReloadBullte();
                }
            }

            // These are recorded after every shot attempt, so Attack2 also waits one interval
            // after attackTime.
            lastAttackType = AttackType.Joystick;
            attackTime = Time.time;

        }
    }
}
