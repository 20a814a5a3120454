/*
 * Plays voice clips for a player on every client. The owner wires three canvas buttons that send
 * PlaySpeak with indexes 0 to 2, and the mic button toggles the panel that holds them.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

public class LivePlayerSpeark : Photon.MonoBehaviour {
    /// <summary>
    /// 语音集合
    /// </summary>
    public AudioClip[] speakClip;
    //0：[军师]风险高，伤害大，谨慎入坑！
    //1：[军师]不要太自信，不宜冲锋陷阵
    //2：[军师]找准时机，可开启团战！
    //3：[新手]现在怎么办？
    //4：[病娇]好可怕！
    //5：[暖男]快来帮助我吧，我倒在地！
    //6：[路人甲]大神优秀，节操何在？

    #region 成员变量
    private AudioSource _audioSoure;
    private GameObject micbtn;
    private GameObject view;
    private GameObject btn1;
    private GameObject btn2;
    private GameObject btn3;
    #endregion
    #region Mono_Function
    // Use this for initialization
    void Start () {
        _audioSoure = GetComponent<AudioSource>();

        // Only the owner wires the shared Canvas buttons, so each client's controls drive its own
        // player.
        if (photonView.isMine)
        {
            GameObject go = GameObject.Find("Canvas");

            micbtn= go.transform.Find("Tool/mic").gameObject;
            view= micbtn.transform.Find("Child").gameObject;

            
            btn1= micbtn.transform.Find("Child/Btn1").gameObject;
            btn2 = micbtn.transform.Find("Child/Btn2").gameObject;
            btn3 = micbtn.transform.Find("Child/Btn3").gameObject;


            EventTriggerListener.Get(micbtn).onClick += OpenView;
            EventTriggerListener.Get(btn1).onClick += Play1;
            EventTriggerListener.Get(btn2).onClick += Play2;
            EventTriggerListener.Get(btn3).onClick += Play3;
        }

    }
    #endregion

    #region  PunRpc 相关 

    /// <summary>
    /// Runs on all clients; index must be within speakClip.
    /// </summary>
    [PunRPC]
    public void PlaySpeak(int index)
    {
        _audioSoure.PlayOneShot(speakClip[index]);
    }
    #endregion

    /// <summary>
    /// Each button sends a fixed index and closes the panel, so only the first three clips are
    /// reachable here.
    /// </summary>
    void Play1(GameObject go)
    {
        photonView.RPC("PlaySpeak", PhotonTargets.All, 0);
        view.SetActive(false);

    }
    void Play2(GameObject go)
    {
        photonView.RPC("PlaySpeak", PhotonTargets.All, 1);
        view.SetActive(false);
    }
    void Play3(GameObject go)
    {
        photonView.RPC("PlaySpeak", PhotonTargets.All, 2);
        view.SetActive(false);
    }

    /// <summary>
    /// Toggles the panel open or closed on each click.
    /// </summary>
    void OpenView(GameObject go)
    {
        if (view.activeInHierarchy)
        {
            view.SetActive(false);
        }
        else
        {
            view.SetActive(true);
        }

    }
}
