/*
 * Drives the launcher screen by taking UI requests from LauncherView's message bus and Photon
 * callbacks from its own bus, loading server data through the service layer and running
 * matchmaking. OnStart wires every listener, configures Photon and fires the data queries. The
 * props, parameter and skin replies, plus the player reply during the first load, each raise
 * ServiceDataManager.loadCount. UpdateLogic runs on the view's per-frame "Update" message and
 * marks data loaded once that count reaches loadCountMax, then connects. Matching moves from None
 * to Waiting in OnMatching, to InRoom in OnJoinedRoom, and the master client loads the game scene
 * once enough players have waited long enough.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.fennerel.Messages;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Logic half of the launcher screen, entered through the OnStart override; baseView must be a
/// LauncherView or the cast in OnStart throws InvalidCastException.
/// </summary>
public class LauncherLogic : BaseLogic
{
    public LauncherView launcherView;

    /// <summary>
    /// Set by OnMatching; OnConnectedToMaster joins a random room only while it is true, and
    /// CancelMatching and OnDisconnectedFromPhoton clear it.
    /// </summary>
    bool isConnecting;

    /// <summary>
    /// Seconds counted while this client is master client after data load; compared with
    /// LIVE_MAX_MATCHINGWAITTIME to decide when to start the game, and reset only by
    /// CancelMatching.
    /// </summary>
    float matchingTime;

    /// <summary>
    /// Master server address taken from the Remark of the LIVE_SERVER_IP parameter; static, so it
    /// outlives scene reloads, and UpdateLogic only reconnects once it is non-empty.
    /// </summary>
    public static string ipvalue=string.Empty;

    /// <summary>
    /// Trimmed name from the last INPUTNAME request that passed validation; GetPlayerByNameCallback
    /// inserts it and CreatePlayerCallback displays it, so a second submission before those replies
    /// arrive replaces it.
    /// </summary>
    string checkName;

    /// <summary>
    /// Set when matching starts while disconnected, so OnJoinedLobby joins a random room after the
    /// connection; cleared there so the join happens once.
    /// </summary>
    bool autoJoinRoom;

    /// <summary>
    /// Static list rebuilt on every OnStart with five entries in the order cn, asia, jp, us, none.
    /// </summary>
    public static List<LiveServer> liveServerList;

    public string version = "3.0";

    /// <summary>
    /// Overwritten in InitPhoton from PlayerPrefs.GetInt, which returns 0 for a key never saved, so
    /// the initializer 4 does not survive OnStart.
    /// </summary>
    public int selectServerValue = 4;

    /// <summary>
    /// None goes to Waiting in OnMatching and to InRoom in OnJoinedRoom; UpdateLogic times out only
    /// in Waiting, and OnLeftRoom, CancelMatching and the timeout return it to None.
    /// </summary>
    MatchingState matchingState = MatchingState.None;

    /// <summary>
    /// Message names that LauncherView dispatches as the same literal strings; both sides must stay
    /// identical or the listeners never fire.
    /// </summary>
    public const string MATCHING = "MATCHING";

    public const string INPUTNAME = "INPUTNAME";

    public const string SERVER_CHANGED = "SERVER_CHANGED";

    public const string SERVER_GETGOLD = "SERVER_GETGOLD";

    /// <summary>
    /// Countdown loaded from waittingTimeMax in OnMatching; at 60 frames per second it drops by
    /// about 0.0167 per frame and runs out after about 10 s if no room is joined.
    /// </summary>
    float waittingTime;

    float waittingTimeMax = 10f;

    /// <summary>
    /// Listeners are registered before the queries are issued, so each reply already has a handler
    /// when it arrives.
    /// </summary>
    protected override void OnStart()
    {
        // Every later view call goes through this typed reference.
        launcherView = (LauncherView)baseView;

        launcherView.messageManager.AddListener(MATCHING, OnMatching);
        launcherView.messageManager.AddListener(SERVER_CHANGED, OnServerChanged);
        launcherView.messageManager.AddListener(SERVER_GETGOLD, OnServerGetGold);
        launcherView.messageManager.AddListener(INPUTNAME, OnInputName);

        // These three are re-dispatched unchanged on this logic's own bus by the Pass handlers.
        launcherView.messageManager.AddListener("SET_SHINVIEW", PassSkinView);
        launcherView.messageManager.AddListener("SET_RANKVIEW", PassRankView);
        launcherView.messageManager.AddListener("OPEN_FRIENDVIEW", PassFriendView);

        // LauncherView dispatches "Update" every frame, and this is the only thing that runs
        // UpdateLogic.
        launcherView.messageManager.AddListener("Update", UpdateLogic);

        // These names match the ones PhotonLauncher dispatches from its PUN callbacks.
        messageManager.AddListener("OnConnectedToMaster",OnConnectedToMaster);
        messageManager.AddListener("OnConnectedToPhoton",OnConnectedToPhoton);
        messageManager.AddListener("OnJoinedLobby",OnJoinedLobby);
        messageManager.AddListener("OnJoinedRoom",OnJoinedRoom);
        messageManager.AddListener("OnPhotonPlayerConnected",OnPhotonPlayerConnected);
        messageManager.AddListener("OnPhotonRandomJoinFailed",OnPhotonRandomJoinFailed);
        messageManager.AddListener("OnDisconnectedFromPhoton",OnDisconnectedFromPhoton);
        messageManager.AddListener("OnLeftRoom",OnLeftRoom);
        messageManager.AddListener("OnFailedToConnectToPhoton",OnFailedToConnectToPhoton);

        InitPhoton();

        // Reference data (props, parameters, skins) is queried only until loading finishes; after
        // a scene reload isLoad stays true and the cached ServiceDataManager values are reused.
        if(!ServiceDataManager.isLoad)
        {
            ServiceManager.GetInsctance().GetService().MessageManager.AddListener("GETPROPSVALUE",GetProsValueCallback);
            ServiceManager.GetInsctance().GetService().MessageManager.AddListener("GETPARAMETER",GetParameterCallback);
            ServiceManager.GetInsctance().GetService().MessageManager.AddListener("GETSKIN",GetSkinDataCallback);

            ServiceManager.GetInsctance().GetService().QueryPropsValue();
            ServiceManager.GetInsctance().GetService().QueryParameterValue();
            ServiceManager.GetInsctance().GetService().QuerySkinData();
        }
        // Version, player and system message data are queried again on every OnStart, whatever the
        // load state.
        ServiceManager.GetInsctance().GetService().MessageManager.AddListener("GETVERSION",GetVersionCallback);
        ServiceManager.GetInsctance().GetService().MessageManager.AddListener("GETPLAYER",GetPlayerCallback);
        ServiceManager.GetInsctance().GetService().MessageManager.AddListener("GETPLAYERBYNAME",GetPlayerByNameCallback);
        ServiceManager.GetInsctance().GetService().MessageManager.AddListener("CREATEPLAYER",CreatePlayerCallback);
        ServiceManager.GetInsctance().GetService().MessageManager.AddListener("REFRESHGOLD",BuyPlayerSkinFinishCallback);
        ServiceManager.GetInsctance().GetService().MessageManager.AddListener("GETSYSTEMMESSAGE",GetSystemMessageCallback);

        ServiceManager.GetInsctance().GetService().QueryVersion();
        // The reply lands in GetPlayerCallback, which either fills the cached player or opens name
        // input.
        ServiceManager.GetInsctance().GetService().QueryPlayerByIdData(); 
        ServiceManager.GetInsctance().GetService().QuerySystemMessageData();

        launcherView.ShowVersion("版本号："+version);
    }

    /// <summary>
    /// Sets global PhotonNetwork options: 10 sends and 5 serializations per second, automatic lobby
    /// join after connecting, and scene sync so a LoadLevel on the master moves every client.
    /// </summary>
    void InitPhoton()
    {
        PhotonNetwork.sendRate = 10;
        PhotonNetwork.sendRateOnSerialize = 5;
        PhotonNetwork.autoJoinLobby = true;
        PhotonNetwork.automaticallySyncScene = true;
        //设置服务器数据
        liveServerList = new List<LiveServer>();
        liveServerList.Add(new LiveServer("ns-cn.exitgames.com",CloudRegionCode.cn));
        liveServerList.Add(new LiveServer("ns.exitgames.com",CloudRegionCode.asia));
        liveServerList.Add(new LiveServer("ns.exitgames.com",CloudRegionCode.jp));
        liveServerList.Add(new LiveServer("ns.exitgames.com",CloudRegionCode.us));
        liveServerList.Add(new LiveServer("ns.exitgames.com",CloudRegionCode.none));
        // If the saved index differs from the dropdown's current value, Unity's Dropdown raises
        // onValueChanged, which comes back here as SERVER_CHANGED to OnServerChanged and is saved
        // again.
        selectServerValue = PlayerPrefs.GetInt("selectServerValue");
        launcherView.SetDropdwonValue(selectServerValue);
    }

    /// <summary>
    /// Reply to InsertPlayerData: hides the name panel, shows checkName (the view also sets
    /// PhotonNetwork.playerName) and stores 0.35 under attackLingMinDu in PlayerPrefs.
    /// </summary>
    void CreatePlayerCallback(Message msg)
    {
        launcherView.SetInputName(false);

        launcherView.SetShowInputName(checkName);
        PlayerPrefs.SetFloat("attackLingMinDu",0.35f);

        LiveErrorMessageUI.GetInstance().ShowErrorMessage("新建角色成功！");
    }

    void OnServerGetGold(Message msg)
    {
        
    }

    /// <summary>
    /// Trims whitespace, then rejects an empty name or one longer than 6 characters with a message;
    /// "  abc  " becomes "abc" (length 3, accepted), while a 7-character name is refused. Length
    /// counts UTF-16 characters.
    /// </summary>
    void OnInputName(Message msg)
    {
        checkName = msg.data.ToString();
        checkName = checkName.Trim();

        if(checkName.Length<=0)
        {
            LiveErrorMessageUI.GetInstance().ShowErrorMessage("名字不能为空!");
            return;
        }
        if(checkName.Length>6)
        {
            LiveErrorMessageUI.GetInstance().ShowErrorMessage("名字不能超过6个字呢！");
            return;
        }

        // The answer arrives in GetPlayerByNameCallback, which creates the player only if no match
        // comes back.
        ServiceManager.GetInsctance().GetService().QueryPlayerByNameData(checkName);
    }

    public void ShowAdFinish()
    {
        launcherView.ShowGoldValue(123321321);
    }

    /// <summary>
    /// Bound to the REFRESHGOLD reply; it reads gold from the cached playerData, so that object has
    /// to hold the new value when the reply is raised.
    /// </summary>
    void BuyPlayerSkinFinishCallback(Message msg)
    {
        launcherView.ShowGoldValue(ServiceDataManager.playerData.gold);
    }

    /// <summary>
    /// An empty list means no account for this id. If the versions match, name input opens with 0
    /// gold; otherwise only a version message is shown. A non-empty list makes the first row the
    /// cached player and shows its gold and name.
    /// </summary>
    void GetPlayerCallback(Message msg)
    {
        ServiceData data = (ServiceData)msg.data;
        List<PlayerData> playerData = (List<PlayerData>)data.data;
        // CheckVersion reads serverVersion set by GetVersionCallback, so this branch depends on
        // the version reply arriving first.
        if(playerData.Count==0)
        {
            if(!CheckVersion())
            {
                LiveErrorMessageUI.GetInstance().ShowErrorMessage("客户端版本不一致，请先更新游戏。");
            }
            else
            {
                //没有该ID
                launcherView.SetInputName(true);
                launcherView.ShowGoldValue(0);
            }
        }
        else
        {
            ServiceDataManager.playerData = playerData[0];
            launcherView.ShowGoldValue(ServiceDataManager.playerData.gold);

            launcherView.SetShowInputName(ServiceDataManager.playerData.playerName);            
        }

        // Counts toward loadCountMax only during the first load; on later starts isLoad is already
        // true and the count is left alone.
        if(!ServiceDataManager.isLoad)
            ServiceDataManager.loadCount++;
    }

    /// <summary>
    /// An empty result means the name is free, so InsertPlayerData creates the player with
    /// checkName and CreatePlayerCallback finishes the UI; any row means the name is taken.
    /// </summary>
    void GetPlayerByNameCallback(Message msg)
    {
        ServiceData data = (ServiceData)msg.data;
        List<PlayerData> playerData = (List<PlayerData>)data.data;
        if(playerData.Count==0)
        {
            //新建一个角色
            ServiceManager.GetInsctance().GetService().InsertPlayerData(checkName);
            launcherView.ShowGoldValue(0);
        }else
        {
            //名字存在
            LiveErrorMessageUI.GetInstance().ShowErrorMessage("该名称已存在！");
        }
    }

    /// <summary>
    /// Stores the server version for CheckVersion; unlike the other data replies it leaves
    /// loadCount alone.
    /// </summary>
    void GetVersionCallback(Message msg)
    {
        ServiceData data = (ServiceData)msg.data;

        ServiceDataManager.serverVersion = (ServerVersionData)data.data;
    }

    /// <summary>
    /// Each of the three reference-data replies adds one to loadCount; UpdateLogic treats loadCount
    /// == loadCountMax as load complete.
    /// </summary>
    void GetProsValueCallback(Message msg)
    {
        ServiceData data = (ServiceData)msg.data;

        ServiceDataManager.propsServerDataList = (List<PropsServerData>)data.data;
        ServiceDataManager.loadCount ++;
    }

    void GetParameterCallback(Message msg)
    {
        ServiceData data = (ServiceData)msg.data;
        List<ParameterData> parameterDataList = (List<ParameterData>)data.data;
        // UpdateLogic, CreateRoom and JoinRandomRoom later read LIVE_MAX_MATCHINGWAITTIME,
        // LIVE_MIN_PLAYER and LIVE_MAX_PLAYER from parameterDic as numbers, so those rows must be
        // present before matching.
        foreach (ParameterData pd in parameterDataList)
        {
            ServiceDataManager.parameterDic.Add(pd.ParamName,pd.ParamValue);

            //获取场景服的IP
            if(pd.ParamName=="LIVE_SERVER_IP"&&PhotonNetwork.connectionState == ConnectionState.Disconnected)
            {
                // The LIVE_SERVER_IP row carries the address in Remark rather than ParamValue;
                // connecting starts right away only when Photon is fully disconnected.
                ipvalue = pd.Remark;
                JoinLobby();
            }
        }

        ServiceDataManager.loadCount ++;
    }

    void GetSkinDataCallback(Message msg)
    {
        ServiceData data = (ServiceData)msg.data;

        ServiceDataManager.skinServerDataList = (List<SkinData>)data.data;
        ServiceDataManager.loadCount ++;
    }


    /// <summary>
    /// Shows the "Menu" system message if ServiceDataManager finds one; otherwise the notice text
    /// is left as it was.
    /// </summary>
    void GetSystemMessageCallback(Message msg)
    {
        ServiceData data = (ServiceData)msg.data;

        ServiceDataManager.systemMessageDataList = (List<SystemMessageData>)data.data;

        SystemMessageData systemMessageData = ServiceDataManager.FindSystemMessageByType("Menu");
        if(systemMessageData!=null)
        {
            launcherView.ShowSystemMessage(systemMessageData.messageContent);
        }
    }

    /// <summary>
    /// Exact string equality, so "3.0" and "3.00" count as different versions.
    /// </summary>
    bool CheckVersion()
    {
        if(version == ServiceDataManager.serverVersion.version)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when the cached player's Remark is "Plugin" or its gold is negative, in which case
    /// OnMatching refuses to match; it needs playerData filled by GetPlayerCallback.
    /// </summary>
    bool CheckPlugin()
    {
        if("Plugin" == ServiceDataManager.playerData.Remark||ServiceDataManager.playerData.gold<0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Re-dispatches the view's request under the same name on this logic's own bus, so listeners
    /// there receive it.
    /// </summary>
    void PassSkinView(Message msg)
    {
        messageManager.Dispatcher("SET_SHINVIEW");
    }

    void PassRankView(Message msg)
    {
        messageManager.Dispatcher("SET_RANKVIEW");
    }

    void PassFriendView(Message msg)
    {
        messageManager.Dispatcher("OPEN_FRIENDVIEW");
    }

    /// <summary>
    /// Three independent per-frame checks: the matching timeout, the master client's start decision
    /// and the load-complete handling.
    /// </summary>
    void UpdateLogic(Message msg)
    {
        // While Waiting the countdown runs. If it reaches zero before OnJoinedRoom moves the state
        // to InRoom, matching is abandoned: the button resets, Photon disconnects and the active
        // scene reloads.
        if(waittingTime>0&&matchingState==MatchingState.Waiting)
        {
            waittingTime-=Time.deltaTime;
        }
        else if(waittingTime<=0&&matchingState==MatchingState.Waiting)
        {
            launcherView.SetMatchingBtnText("匹配");
            launcherView.EnableMatchingBtn();
            matchingState = MatchingState.None;
            PhotonNetwork.Disconnect();

            LiveErrorMessageUI.GetInstance().ShowErrorMessage("网络繁忙，匹配失败！");

            SceneManager.LoadScene(SceneManagerHelper.ActiveSceneName);
        }

        // Only the master client starts the game, and only after data load so the parameter
        // lookups exist. With a wait limit of 30 and a minimum of 2, a room of 3 starts once
        // matchingTime passes 30 s, while a room of 1 keeps waiting.
        if(PhotonNetwork.isMasterClient&&ServiceDataManager.isLoad)
        {
            matchingTime+=Time.deltaTime;
            if(matchingTime>ServiceDataManager.parameterDic["LIVE_MAX_MATCHINGWAITTIME"]&&PhotonNetwork.room.PlayerCount>=ServiceDataManager.parameterDic["LIVE_MIN_PLAYER"])
            {
                // Closing the room first stops new joins; LoadLevel then moves every client
                // because automaticallySyncScene is on.
                PhotonNetwork.room.IsOpen = false;
                PhotonNetwork.LoadLevel("GameSceneBig");
            }   
        }
        // isLoad flips once, dispatching OnDataLoadFinish and showing the tutorial; hiding the
        // mask and the reconnect check then run on every later frame.
        if(ServiceDataManager.loadCount==ServiceDataManager.loadCountMax)
        {
            if(!ServiceDataManager.isLoad)
            {
                ServiceDataManager.isLoad = true;
                messageManager.Dispatcher("OnDataLoadFinish");
                launcherView.ShowTutorial();
            }
            launcherView.HideLoadMask();
            // Reconnects whenever Photon is disconnected and an address is known, which also
            // restores the connection after a server change.
            if(PhotonNetwork.connectionState == ConnectionState.Disconnected && ipvalue != string.Empty)
            {
                JoinLobby();
            }
        }
    }

    /// <summary>
    /// Disconnects only when connected and the index actually changed, and UpdateLogic then
    /// reconnects; the index is saved so InitPhoton restores it on the next start.
    /// </summary>
    void OnServerChanged(Message msg)
    {
        int index = (int)msg.data;
        if(PhotonNetwork.connected&&selectServerValue!=index)
        {
            PhotonNetwork.Disconnect();
        }
        selectServerValue = index;

        PlayerPrefs.SetInt("selectServerValue",selectServerValue);
    }

    /// <summary>
    /// Leaves the room with the button still disabled; OnLeftRoom re-enables it, so another click
    /// cannot start matching while leaving.
    /// </summary>
    void CancelMatching()
    {
        matchingTime = 0;
        isConnecting = false;

        launcherView.DisableMatchingBtn();
        Debug.Log("放弃匹配");
        PhotonNetwork.LeaveRoom();
        matchingState = MatchingState.None;
    }

    /// <summary>
    /// One button both starts and cancels. In a room, the click cancels. Otherwise the version and
    /// player checks run, the 10 s wait starts, and either a random room is joined at once (already
    /// connected) or a connection opens and OnJoinedLobby joins later.
    /// </summary>
    void OnMatching(com.fennerel.Messages.Message obj)
    {
        if(!CheckVersion())
        {
            LiveErrorMessageUI.GetInstance().ShowErrorMessage("客户端版本不一致，请先更新游戏。");
            return;
        }
        if(CheckPlugin())
        {
            LiveErrorMessageUI.GetInstance().ShowErrorMessage("疑似使用非正常版本，请联系官方确认。");
            return;
        }
        // Set before the in-room test; on the cancel path CancelMatching clears it again.
        isConnecting = true;
        //是否在房间里
        if(PhotonNetwork.inRoom)
        {
            CancelMatching();
            return;
        }
        launcherView.DisableMatchingBtn();
        launcherView.SetMatchingBtnText("等待中...");

        waittingTime = waittingTimeMax;
        matchingState = MatchingState.Waiting;

        // A fresh match clears the rejoin flag, so OnJoinedLobby does not offer to rejoin an
        // earlier game.
        LiveStaticValue.SetClientReconnectAndRejoin(false);
        
        if(PhotonNetwork.connected)
        {
            Debug.Log("加入房间");
            JoinRandomRoom();
        }else{
            autoJoinRoom = true;
            JoinLobby();
        }
    }

    /// <summary>
    /// Joins a random room only while isConnecting is set by OnMatching.
    /// </summary>
    public void OnConnectedToMaster(Message obj)
    {
        Debug.Log("连接ToMaster");
        if(isConnecting)
        {
            Debug.Log("连接ToMaster 并加入房间");
            JoinRandomRoom();
        }
    }

    /// <summary>
    /// Connects to the master server at ipvalue on port 5055 with version as the game version, and
    /// lobby entry follows from autoJoinLobby; it does nothing while connected or inside a lobby,
    /// so the repeated calls from UpdateLogic stop once a connection exists.
    /// </summary>
    void JoinLobby()
    {
        if(!PhotonNetwork.insideLobby&&!PhotonNetwork.connected)
        {
            NetworkingPeer.NameServerHost="ns.exitgames.com";
            PhotonNetwork.ConnectToMaster(ipvalue, 5055, "YOUR_PHOTON_APP_ID", version);
        }
    }

    /// <summary>
    /// Completes a deferred match request once, then offers a rejoin when the stored flag is set
    /// and LiveDate.BiJiao accepts the stored disconnect time.
    /// </summary>
    public void OnJoinedLobby(Message obj)
    {
        Debug.Log("进入大厅");
        if(autoJoinRoom)
        {
            autoJoinRoom = false;
            JoinRandomRoom();
        }

        if(LiveStaticValue.GetClientReconnectAndRejoin()&&LiveDate.BiJiao(LiveStaticValue.GetDisconnTime()))
        {
            LiveConfirmBoxUI.Instance.ShowConfirm("是否重新加入游戏？",ReJoinRoom,NoReJoinRoom);
        }
    }

    /// <summary>
    /// Rejoins the stored room by name, relying on the PlayerTtl of 8000 ms set in CreateRoom to
    /// keep the player's slot.
    /// </summary>
    void ReJoinRoom()
    {
        PhotonNetwork.ReJoinRoom(LiveStaticValue.GetRoomName());
    }

    void NoReJoinRoom()
    {
        LiveStaticValue.SetClientReconnectAndRejoin(false);
    }

    /// <summary>
    /// Returns the button to its idle label and re-enables it, the counterpart of CancelMatching
    /// disabling it.
    /// </summary>
    public void OnLeftRoom(Message obj)
    {
        launcherView.SetMatchingBtnText("匹配");
        launcherView.EnableMatchingBtn();
        matchingState = MatchingState.None;
        Debug.Log("离开房间");
    }
    
	public void OnConnectedToPhoton(Message obj)
    {
        Debug.Log("连接ToPhoton");
    }
    
    /// <summary>
    /// The button becomes the cancel control: the next click dispatches MATCHING, and OnMatching
    /// turns it into CancelMatching because inRoom is true.
    /// </summary>
    public void OnJoinedRoom(Message obj)
    {
        launcherView.EnableMatchingBtn();

        launcherView.SetMatchingBtnText("放弃匹配");

        matchingState = MatchingState.InRoom;
        Debug.Log("进入房间");
    }
    
	public void OnPhotonPlayerConnected(Message obj)
    {

    }
    
    /// <summary>
    /// No open room matched Mode 0 and the player count, so this client creates one.
    /// </summary>
    public void OnPhotonRandomJoinFailed(Message obj)
    {
        CreateRoom();
    }

    /// <summary>
    /// The room is open, visible and tagged Mode = 0, with Mode exposed to the lobby so
    /// JoinRandomRoom can filter on it. MaxPlayers is LIVE_MAX_PLAYER cast to byte, so values above
    /// 255 wrap (300 becomes 44). A null name lets the server choose one.
    /// </summary>
    void CreateRoom()
    {
        Debug.Log("没有合适的房间,那就创建一个房间");
        int playerNumber = ServiceDataManager.parameterDic["LIVE_MAX_PLAYER"];
        ExitGames.Client.Photon.Hashtable customRoomProperties = new ExitGames.Client.Photon.Hashtable(){ {"Mode",0}};
        RoomOptions roomOptions = new RoomOptions() { CustomRoomPropertiesForLobby = new[] { "Mode" }, CustomRoomProperties = customRoomProperties,MaxPlayers = (byte)playerNumber, PlayerTtl = 8000,IsOpen = true, IsVisible = true };
        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    /// <summary>
    /// Filters on Mode 0 and on MaxPlayers equal to LIVE_MAX_PLAYER, the same values CreateRoom
    /// uses, so rooms made there are found here.
    /// </summary>
    void JoinRandomRoom()
    {
        int playerNumber = ServiceDataManager.parameterDic["LIVE_MAX_PLAYER"];
		ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "Mode", 0 }};
        PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties,(byte)playerNumber);
    }

    /// <summary>
    /// Only the label resets; matchingState and the button's enabled state are left as they were.
    /// </summary>
    public void OnDisconnectedFromPhoton(Message obj)
    {
        isConnecting = false;
        launcherView.SetMatchingBtnText("匹配");
    }
    
	/// <summary>
	/// Also raised for dropped connections, because PhotonLauncher sends OnConnectionFail under
	/// this same message name.
	/// </summary>
	public void OnFailedToConnectToPhoton(Message obj)
    {
        launcherView.EnableMatchingBtn();
        launcherView.SetMatchingBtnText("匹配");
    }
}
