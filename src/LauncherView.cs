/*
 * Presents the launcher screen and turns clicks into messages. Init finds each widget by a fixed
 * child path, hooks the click handlers and starts looping tweens on the loading dots; each handler
 * then dispatches a named message on messageManager for LauncherLogic to handle. The public Set
 * and Show methods are the way back from the logic into the UI. Update dispatches "Update" every
 * frame, which is what runs the logic's per-frame work.
 */
using UnityEngine;
using com.fennerel.Messages;
using UnityEngine.UI;
using DG.Tweening;

public class LauncherView : BaseView
{   
    /// <summary>
    /// Looked up by path in Init; renaming a child in the hierarchy makes Transform.Find return
    /// null and the following access throw NullReferenceException.
    /// </summary>
    GameObject MatchingBtn,SkinBtn,RankBtn,FriendBtn,SettingBtn,ExitBtn,GoldBtn,CloseTutorialBtn;
    GameObject TutorialView;
    Dropdown _DropdownServer;
    GameObject _LoadMask;
    GameObject InputName;
    InputField InputFieldName;
    GameObject InputNameBtn;
    Text playerNameText;
    Text versionText,systemMessageText;
    Image[] _LodaDot;
    Text _GoldText;

    public override void Init()
    {
        base.Init();

        MatchingBtn = transform.Find("Btns/MatchingBtn").gameObject;
        SkinBtn = transform.Find("Btns/SkinBtn").gameObject;
        RankBtn = transform.Find("Btns/RankBtn").gameObject;
        FriendBtn = transform.Find("Btns/FriendBtn").gameObject;
        ExitBtn = transform.Find("Btns/ExitBtn").gameObject;
        GoldBtn = transform.Find("Btns/Gold").gameObject;

        CloseTutorialBtn = transform.Find("TutorialMask/CloseBtn").gameObject;
        TutorialView = transform.Find("TutorialMask").gameObject;

        _GoldText = transform.Find("Btns/Gold/GoldText").GetComponent<Text>();
        versionText = transform.Find("Btns/Version").GetComponent<Text>();

        _LoadMask = transform.Find("LoadMask").gameObject;

        // Every Image under Dots in hierarchy order; that order sets each dot's animation delay.
        _LodaDot = transform.Find("LoadMask/Dots").GetComponentsInChildren<Image>();

        _DropdownServer = transform.Find("Btns/DropdownServer").GetComponent<Dropdown>();
        InputName = transform.Find("Btns/InputName").gameObject;
        InputFieldName = transform.Find("Btns/InputName/InputField").GetComponent<InputField>();
        InputNameBtn = transform.Find("Btns/InputName/EnterName").gameObject;
        playerNameText = transform.Find("Btns/PlayerName").GetComponent<Text>();        
        systemMessageText = transform.Find("SystemMessageBackground/SystemMessage").GetComponent<Text>();

        EventTriggerListener.Get(MatchingBtn).onClick += MatchingEvent;
        EventTriggerListener.Get(SkinBtn).onClick += SkinEvent;
        EventTriggerListener.Get(RankBtn).onClick += RankEvent;
        EventTriggerListener.Get(FriendBtn).onClick += FriendEvent;
        EventTriggerListener.Get(ExitBtn).onClick += ExitEvent;
        EventTriggerListener.Get(GoldBtn).onClick += GetGoldEvent;
        EventTriggerListener.Get(InputNameBtn).onClick += InputNameEnterEvent;
        EventTriggerListener.Get(CloseTutorialBtn).onClick += CloseTutorialBtnEvent;

        _DropdownServer.onValueChanged.AddListener(_DropdownServerOnValueChanged);

        // Each dot scales to 0.3 and fades to transparent over 0.35 s, looping back and forth
        // forever; dot i starts 0.1 × i s later, so the third dot (i = 2) waits 0.2 s, giving a
        // travelling wave.
        for (int i = 0; i < _LodaDot.Length; i++)
        {
            _LodaDot[i].transform.DOScale(new Vector3(0.3f,0.3f,0.3f),0.35f).SetDelay(i*0.1f).SetLoops(-1,LoopType.Yoyo);
            _LodaDot[i].DOFade(0,0.35f).SetDelay(i*0.1f).SetLoops(-1,LoopType.Yoyo);
        }

        
    }

    void CloseTutorialBtnEvent(GameObject go)
    {
        TutorialView.SetActive(false);
    }

    public void ShowTutorial()
    {
        TutorialView.SetActive(true);
    }

    void _DropdownServerOnValueChanged(int index)
    {
        // A pooled message carries the new index as data; LauncherLogic.OnServerChanged casts it
        // back to int.
        com.fennerel.Messages.Message msg = Message_Pool.GetMessage();
        msg.data = index;
        msg.senter = this.gameObject;
        msg.type = "SERVER_CHANGED";
        messageManager.Dispatcher(msg);
    }


    void MatchingEvent(GameObject go)
    {
        com.fennerel.Messages.Message msg = Message_Pool.GetMessage();
        msg.data = "传递的数据";
        msg.senter = this.gameObject;
        msg.type = "MATCHING";
        messageManager.Dispatcher(msg);
    }

    void SkinEvent(GameObject go)
    {
        messageManager.Dispatcher("SET_SHINVIEW");
    }

    void RankEvent(GameObject go)
    {
        messageManager.Dispatcher("SET_RANKVIEW");
    }

    void FriendEvent(GameObject go)
    {
        messageManager.Dispatcher("OPEN_FRIENDVIEW");
    }

    void ExitEvent(GameObject go)
    {
        // Quits only if the confirm box calls QuitGame; Application.Quit has no effect in the
        // editor.
        LiveConfirmBoxUI.Instance.ShowConfirm("是否真的退出游戏？",QuitGame);
    }

    void QuitGame()
    {
        Application.Quit();
    }

    void GetGoldEvent(GameObject go)
    {
        messageManager.Dispatcher("SERVER_GETGOLD");
    }

    /// <summary>
    /// Sends the raw field text; trimming and length checks happen in LauncherLogic.OnInputName.
    /// </summary>
    void InputNameEnterEvent(GameObject go)
    {
        com.fennerel.Messages.Message msg = Message_Pool.GetMessage();
        msg.data = InputFieldName.text;
        msg.senter = this.gameObject;
        msg.type = "INPUTNAME";
        messageManager.Dispatcher(msg);
    }

    void SettingEvent(GameObject go)
    {

    }
    
    public void SetDropdwonValue(int index)
    {
        _DropdownServer.value = index;
    }
    
    /// <summary>
    /// Removes the click handler as well as disabling the Button. Each EnableMatchingBtn should
    /// follow a disable, because += adds MatchingEvent again every time and a double registration
    /// fires MATCHING twice per click.
    /// </summary>
    public void DisableMatchingBtn()
    {
        EventTriggerListener.Get(MatchingBtn).onClick-=MatchingEvent;
        MatchingBtn.GetComponent<Button>().enabled = false;
    }

    public void EnableMatchingBtn()
    {
        MatchingBtn.GetComponent<Button>().enabled = true;
        EventTriggerListener.Get(MatchingBtn).onClick+=MatchingEvent;
    }

    public void SetMatchingBtnText(string str)
    {
        MatchingBtn.GetComponentInChildren<Text>().text = str;
    }

    public void HideLoadMask()
    {
        _LoadMask.SetActive(false);
    }

    public void SetInputName(bool active)
    {
        InputName.SetActive(active);
    }

    /// <summary>
    /// Also sets PhotonNetwork.playerName, so the name shown here is the one other players see in
    /// rooms.
    /// </summary>
    public void SetShowInputName(string playerName)
    {
        playerNameText.text = playerName;
        PhotonNetwork.playerName  = playerName;
    }

    public void ShowGoldValue(int gold)
    {
        _GoldText.text = "："+gold.ToString();
    }

    public void ShowVersion(string versionStr)
    {
        versionText.text = versionStr;
    }

    public void ShowSystemMessage(string value)
    {
        systemMessageText.text = "公告\n"+value;
    }

    /// <summary>
    /// Runs the base update first, then dispatches "Update", so LauncherLogic's timers advance once
    /// per frame of this view.
    /// </summary>
    public override void Update()
    {
        base.Update();
        messageManager.Dispatcher("Update");
    }
}
