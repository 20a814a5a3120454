/*
 * Plays a character's one-shot sounds through its required AudioSource and fires its blood and
 * pickup particle effects. The [PunRPC] methods are the receivers that the RPCs sent from
 * LiveAnimation call by name on every client. isPlayAudio gates every sound, but the particle
 * effects play regardless of it. Footstep pacing depends on StepDeley, so the footstep methods
 * must be called every frame for its countdown to advance.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class LiveAudio : MonoBehaviour {

    public bool isPlayAudio;

    public AudioClip[] Attacks;
    public AudioClip AttackError;
    public AudioClip BeHit;
    public AudioClip Death;
    public AudioClip Pickup;
    public AudioClip Step;
    public AudioClip ReloadButtle;
    public AudioClip NeedReload;

    /// <summary>
    /// Seconds left before the next footstep may play. It counts down by Time.deltaTime, and a step
    /// fires once it drops below zero.
    /// </summary>
    public float StepDeley;

    public ParticleSystem _bloodFx;
    public ParticleSystem _pickFx;

    public AudioClip[] m_FootstepSounds;

    AudioSource _audioSoure;
    // Use this for initialization
    void Start () {

        _audioSoure = GetComponent<AudioSource>();
    }


    public void PlayFootStepAudio()
    {
        if (isPlayAudio && StepDeley < 0)
        {
            // Slot 0 holds the last clip played, and integer Random.Range excludes its upper
            // bound, so picks come from 1 to Length-1 and the previous step never repeats. With 4
            // clips, index is 1, 2 or 3. The swap below then moves the chosen clip into slot 0.
            int index = UnityEngine.Random.Range(1, m_FootstepSounds.Length);
            _audioSoure.clip = m_FootstepSounds[index];
            _audioSoure.PlayOneShot(_audioSoure.clip);
            m_FootstepSounds[index] = m_FootstepSounds[0];
            m_FootstepSounds[0] = _audioSoure.clip;
            StepDeley = _audioSoure.clip.length;
        }
        else
        {
            // The countdown keeps running even while isPlayAudio is false, so steps resume
            // promptly once audio is turned on.
            StepDeley -= Time.deltaTime;
        }
    }

    public void PlayRunAudio(float speed)
    {
        if (isPlayAudio)
        {

            if (StepDeley < 0)
            {
                int index = UnityEngine.Random.Range(1, m_FootstepSounds.Length);
                _audioSoure.PlayOneShot(m_FootstepSounds[index]);
                // The gap scales inversely with speed: a 0.5 s clip waits 0.5 s at speed 2.4 and
                // 0.25 s at speed 4.8. No swap into slot 0 happens here, so the same clip can
                // repeat.
                StepDeley = m_FootstepSounds[index].length * (2.4f / speed);//跑步声间隔和速度有关
            }
            else
            {
                StepDeley -= Time.deltaTime;
            }
        }
      
    }

    [PunRPC]
    public void PlayReloadButtle()
    {
        if(isPlayAudio)
            _audioSoure.PlayOneShot(ReloadButtle);
    }

    public void PlayNeedReloadButtle()
    {
        if (isPlayAudio)
            _audioSoure.PlayOneShot(NeedReload);
    }


    [PunRPC]
    public void PlayAttackAudio(int weaponType,Vector3 posi)
    {
        if(isPlayAudio)
            _audioSoure.PlayOneShot(Attacks[weaponType]);
    }

    [PunRPC]
    public void PlayAttackErrorAudio(int weaponType, Vector3 posi)
    {
        if (isPlayAudio)
        {
            _audioSoure.PlayOneShot(AttackError);
        }
    }

    [PunRPC]
    public void PlayBeHitAudio( Vector3 posi)
    {
        if (isPlayAudio)
        {
            _audioSoure.PlayOneShot(BeHit);
        }
        // The blood effect plays on every client even when audio is off.
        _bloodFx.Play();
    }

    [PunRPC]
    public void PlayDeathAudio(Vector3 posi)
    {
        if(isPlayAudio)
        _audioSoure.PlayOneShot(Death);
    }

    [PunRPC]
    public void PlayPickupAudio(Vector3 posi)
    {
        if (isPlayAudio)
        {
            _audioSoure.PlayOneShot(Pickup);
        }
        _pickFx.Play();
    }



}
