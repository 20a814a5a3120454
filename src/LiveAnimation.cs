/*
 * Wraps the character's Animator for the player's gameplay code. Setters push attack, movement,
 * jump, hit, death and weapon parameters, and the attack, hit and death setters also send a Photon
 * RPC so that every client plays the matching sound. Queries read the current state on Animator
 * layers 0, 4 and 6 to decide whether the character may attack, is idle or is running. GetInstance
 * returns the component that ran Awake most recently, and null before any has.
 */
using UnityEngine;

public class LiveAnimation : Photon.MonoBehaviour {

    static LiveAnimation _liveAnimaton;

    Animator _animator;
    LivePlayerManager _livePlayerManager;

    // Use this for initialization

    void Awake()
    {
        // Each Awake overwrites the static reference, so with several players in the scene only
        // the last one to wake is reachable through GetInstance.
        _liveAnimaton = this;
        _animator = GetComponent<Animator>();
        _livePlayerManager = GetComponent<LivePlayerManager>();

    }

    public static LiveAnimation GetInstance()
    {
        return _liveAnimaton;
    }



    public int GetWeaponType()
    {
        return _animator.GetInteger("WeaponType_int");
    }

    public int GetWeaponAudioIndex()
    {
        return _livePlayerManager.GetCurrWeapon().audioIndex;
    }


    public void PlayAttck(float attackSpeed)
    {
        _animator.SetBool("TouchAttack", true);
        _animator.SetFloat("AttackSpeed", attackSpeed);
        // The RPC goes to PhotonTargets.All, the sender included. It is resolved by name on the
        // components of this same object, such as LiveAudio.PlayAttackAudio, and carries the
        // current weapon's audio index.
        photonView.RPC("PlayAttackAudio", PhotonTargets.All, GetWeaponAudioIndex(), transform.position);
    }

    public void UnPlayAttck()
    {
        _animator.SetBool("TouchAttack", false);
    }

    public void PlayThrows()
    {
        _animator.SetTrigger("Attack");
    }

    public void PlayFall()
    {
       
        _animator.SetBool("Grounded", false);
    }

    public void PlayFallEnd()
    {

        _animator.SetBool("Grounded", true);
    }


    public void PlayAttckError()
    {
        // Unlike PlayAttck, this sends the Animator's WeaponType_int value rather than the
        // weapon's audio index.
        photonView.RPC("PlayAttackErrorAudio", PhotonTargets.All, GetWeaponType(), transform.position);
    }

    public void PlayMove(float moveValue)
    {
        _animator.SetFloat("Speed_f", moveValue);
    }

    public void PlayUpGround()
    {
        _animator.SetBool("BeginJump", false);
    }

    public void PlayBeHit()
    {
        _animator.SetTrigger("BeHit");
        photonView.RPC("PlayBeHitAudio", PhotonTargets.All, transform.position);
    }

    public void PlayDeath()
    {
        _animator.SetBool("Death_b", true);
        _animator.SetTrigger("WeaponDeath");

        photonView.RPC("PlayDeathAudio", PhotonTargets.All, transform.position);
    }

    public void PlayChangeWeapon(int weaponsState)
    {

        _animator.SetInteger("WeaponType_int", weaponsState);


    }

    /// <summary>
    /// Returns true only when layer 4 is in neither listed weapon attack state, layer 6 is not in
    /// the listed hit reaction, and BeginJump is false. Any one of these conditions blocks the
    /// attack.
    /// </summary>
    public bool CanAttack()
    {
        bool state = false;
        if (!_animator.GetCurrentAnimatorStateInfo(4)
            .IsName("Weapons.2Hand-Axe-Attack2")
          && !_animator.GetCurrentAnimatorStateInfo(4)
          .IsName("Weapons.Character_Handgun_Shoot")
            && !_animator.GetCurrentAnimatorStateInfo(6)
            .IsName("BeHit.Armed-GetHit-F1")
            && !_animator.GetBool("BeginJump")
            )//判定时候在攻击状态
        {
            state = true;

        }

        return state;
    }

    public bool IsIdle()
    {
        bool state = false;

        if (_animator.GetCurrentAnimatorStateInfo(0)
            .IsName("Idle"))
        {
            state = true;
        }
        return state;
    }

    public bool IsRun()
    {
        bool state = false;

        if (_animator.GetCurrentAnimatorStateInfo(0)
            .IsName("Run"))
        {
            state = true;
        }
        return state;
    }

    /// <summary>
    /// Only clears Death_b; the WeaponDeath trigger fired by PlayDeath is left as it is.
    /// </summary>
    internal void PlayRelive()
    {
        _animator.SetBool("Death_b", false);
    }
}
