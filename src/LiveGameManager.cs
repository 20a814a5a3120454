/*
 * Runs one match on each client over Photon. Start builds a BaseMode from the mode picked in the
 * launcher, then either spawns the local player and announces it with a buffered RPC, or, when the
 * saved rejoin flag is set, waits for the saved PhotonView and restores the player's state. Each
 * frame Update measures elapsed server time, lets the master client spawn props house by house,
 * ticks the mode, and retries the connection when it drops. LateUpdate recounts living players by
 * tag and ends the game when one remains. Leaving or quitting before the end saves the player
 * through LiveStaticValue, so the next Start can rejoin.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using com.fennerel.Messages;


public class LiveGameManager : Photon.MonoBehaviour, IPunObservable
{
		/// <summary>
		/// Set in Start; holds whichever manager ran Start last.
		/// </summary>
		public static LiveGameManager Instance;

		public GameMode currGameMode;

		public Transform createPlayerParent;

		protected Transform[] createPlayerPoint;

		public GameObject[] propsArray;

		public int allPropsCount;

		/// <summary>
		/// PhotonNetwork.time seen by the previous Update; 0 means no earlier frame, so the first
		/// delta is 0.
		/// </summary>
		private double oldServerTime;

		/// <summary>
		/// Server seconds between this Update and the last; it feeds gameRunTime, liveTime and the
		/// prop timer.
		/// </summary>
		private float serverDeltaTime;

		private float createPropsTime;

		public bool isGameOver;

		public LiveGameOverUI _liveGameOverUI;

		public bl_MiniMap miniMap;

		public BaseMode _GameMode;

		/// <summary>
		/// Raised in SetKillMessageRPC when the killer name equals the local nickname, and restored
		/// from saved data on rejoin.
		/// </summary>
		public int playerKillCount;

		/// <summary>
		/// Changed by ChangePlayerCountRPC, then overwritten by each RefreshPlayerCount with the
		/// number of living tagged players.
		/// </summary>
		public int playerLiveCount;

		/// <summary>
		/// Highest live count seen so far; the win check needs it above 1, so a player alone at the
		/// start does not win.
		/// </summary>
		public int playerLiveCountMax;

		private float refreshPlayerLiveCountTime;

		/// <summary>
		/// Holds at most the four newest kill lines, oldest first.
		/// </summary>
		public List<string> killPlayerMessage;

		public string killMeName;

		GameObject playerLocal;

		GameObject sceneGameObj;

		LiveHouse[] liveHouseList;

		/// <summary>
		/// Index into liveHouseList of the next house to get props; sent over the observed stream.
		/// </summary>
		public int createIndex;

		/// <summary>
		/// Total server seconds since Start; past 20 the live-count refresh runs even with one
		/// player counted.
		/// </summary>
		private float gameRunTime;

		private float liveTime;

		/// <summary>
		/// True when Start took the rejoin path; that client then never spawns props, even as
		/// master.
		/// </summary>
		private bool isReconn;

		/// <summary>
		/// Spawn-point cursor inside the current house, used only by CreateProps2.
		/// </summary>
		private int createj;

		/// <summary>
		/// Cursor into propsServerDataList, used only by CreateProps2.
		/// </summary>
		private int createi;

		/// <summary>
		/// Seconds between live-count refreshes; drops to 0.05 once fewer than three players are
		/// alive.
		/// </summary>
		private float refreshPlayerLiveCountTimeMax = 1f;

		public virtual void Start()
		{
				Instance = this;
				//从启动项直接开始游戏，返回主界面
				if (!PhotonNetwork.connected) {
						SceneManager.LoadScene("Launcher");
						return;
				}

				// The int from the launcher is cast straight to GameMode; a value matching no case
				// leaves _GameMode as it was.
				currGameMode = (GameMode)LiveLauncherUI.selectModeValue;
				switch (currGameMode) {
				case GameMode.Live:
					_GameMode = new LiveLiveMode();
						break;
				case GameMode.Time:
					_GameMode = new LiveTimeMode();
						break;
				case GameMode.Team:
					_GameMode = new LiveTeamMode();
						break;
				case GameMode.Offline:
						// Offline plays by the base rules; LiveWeaponCheck counts no hits in it.
					_GameMode = new LiveLiveMode();
						break;
				}
				// The mode gets the spawn parent before CreatePlayer runs below.
				_GameMode.InitMode(createPlayerParent);

				// The flag is written by SaveValue when a match was left unfinished.
				if (LiveStaticValue.GetClientReconnectAndRejoin()) {
						isReconn = true;
						StartCoroutine(Rejoin());
				} else {
						isReconn = false;
						playerLocal = _GameMode.CreatePlayer();
						miniMap.m_Target = playerLocal;
						// AllBuffered makes players who join later replay this +1 as well.
						photonView.RPC("ChangePlayerCountRPC", PhotonTargets.AllBuffered, 1);
				}

				PhotonNetwork.BackgroundTimeout = 8f;//设置后台断线超时
				sceneGameObj = GameObject.Find("Scene");
				// Houses are collected once here; the prop spawners walk them in this order.
				liveHouseList = sceneGameObj.GetComponentsInChildren<LiveHouse>();

				ServiceManager.GetInsctance().GetService().MessageManager.
				AddListener("REFRESHGOLD", UpdateOK);
				killPlayerMessage = new List<string>();

				// Cleared on both paths, so a later Start spawns a fresh player unless SaveValue
				// sets it again.
				LiveStaticValue.SetClientReconnectAndRejoin(false);


				//保存房间名
				LiveStaticValue.SetRoomName(PhotonNetwork.room.Name);
		}

		public IEnumerator Rejoin()
		{
				PhotonView playerPhotonView = null;
				// After a rejoin the networked player is re-created later, so this polls once per
				// frame until the saved view id resolves.
				while (playerPhotonView == null) {
						playerPhotonView = PhotonView.Find(LiveStaticValue.GetPlayerViewId());
						yield return new WaitForEndOfFrame();
				}
				yield return new WaitForSeconds(0);
				playerLocal = playerPhotonView.gameObject;

				// Health and strength go to LocalPlayerInstance, while pose and minimap use the
				// found view's object.
				LivePlayerManager.LocalPlayerInstance.GetComponent<LivePlayerManager>().Health = LiveStaticValue.GetHeath();
				LivePlayerManager.LocalPlayerInstance.GetComponent<LivePlayerManager>().Strength = LiveStaticValue.GetStrength();
				//重新赋值隐射点
				miniMap.m_Target = playerLocal;
				//还原玩家保存的位置
				playerLocal.transform.position = LiveStaticValue.GetPlayerPosi();
				playerLocal.transform.eulerAngles = LiveStaticValue.GetPlayerRotation();
				playerKillCount = LiveStaticValue.GetPlayerKillCount();

				//还原玩家使用道具
				List<ReConnProp> propList = LiveStaticValue.GetPlayerPropsList();
				// GetPlayerPropsList returns null when nothing was saved, hence both checks.
				if (propList != null && propList.Count > 0) {
						playerPhotonView.GetComponent<LivePropsManager>().ReAddPropsControl(propList);
				}
		}

		private void UpdateOK(Message msg)
		{

		}

		#region ChangePlayerCountRPC

		//控制游戏人数
		[PunRPC]
		void ChangePlayerCountRPC(int value)
		{
				// Every client runs this for each joined player, buffered calls included, until
				// RefreshPlayerCount replaces the sum.
				playerLiveCount += value;
		}

		#endregion

		#region SetKillName

		// 玩家被击杀
		public void SetKillName(string killName, string beKillName)
		{
				// Runs on the local player's death: the view shows the mode's CalcResult, while
				// the stored gold comes from this class's CalcResult with flag 0.
				_liveGameOverUI.OpenOverView("再接再厉！勇夺最佳！",
				PhotonNetwork.player.NickName, playerLiveCount, playerKillCount, _GameMode.CalcResult(playerKillCount, playerLiveCount)
				);
				//更新玩家记录 存储 结算金币 死亡
				ServiceManager.GetInsctance().GetService().UpdatePlayerResultData(CalcResult(), playerKillCount, 0);
				// Sent to All so the killer's own client raises its kill count.
				photonView.RPC("SetKillMessageRPC", PhotonTargets.All, killName, beKillName);
		}


		[PunRPC]
		void SetKillMessageRPC(string killName, string beKillName)
		{
				if (killName == PhotonNetwork.player.NickName) {
						playerKillCount++;
				}

				// At four lines the oldest is dropped before the new one is added.
				if (killPlayerMessage.Count >= 4) {
						killPlayerMessage.RemoveAt(0);
				}
				killPlayerMessage.Add(killName + "击败了" + beKillName);
		}

		//计算最终结算
		private int CalcResult()
		{
				// Gold is LIVE_GOLD_MIN once plus LIVE_GOLD_MIN per kill, plus a bonus for places
				// three to one; with MIN 10, 2 kills, 2 alive and SEC 30: 10 + 20 + 30 = 60.
				int _result = ServiceDataManager.parameterDic["LIVE_GOLD_MIN"];
				_result += ServiceDataManager.parameterDic["LIVE_GOLD_MIN"] * playerKillCount;

				// The place is the live count at call time; four or more alive gives no bonus.
				if (playerLiveCount == 3) {
						_result += ServiceDataManager.parameterDic["LIVE_GOLD_THI"];
				}

				if (playerLiveCount == 2) {
						_result += ServiceDataManager.parameterDic["LIVE_GOLD_SEC"];
				}

				if (playerLiveCount == 1) {
						_result += ServiceDataManager.parameterDic["LIVE_GOLD_FIR"];
				}
				return _result;
		}

		#endregion


		public float GetServerDeltaTime()
		{
				return serverDeltaTime;
		}



		private void OnApplicationPause(bool focusStatus)
		{

		}

		public void Update()
		{
				if (oldServerTime == 0) {
						serverDeltaTime = 0;
				} else {
						serverDeltaTime = (float)(PhotonNetwork.time - oldServerTime);
				}
				oldServerTime = PhotonNetwork.time;
				gameRunTime += serverDeltaTime;

				if (!isGameOver) {
						liveTime += serverDeltaTime;
				}

				// Props are room scene objects, so only the master spawns them, and only if it did
				// not come back through a rejoin.
				if (PhotonNetwork.player.IsMasterClient && !isReconn) {
						CreateProps();
				}

				// Start can return before a mode is set when offline.
				if (_GameMode != null) {
						_GameMode.UpdateMode();
				}

				if (!PhotonNetwork.connected) {
						// When the attempt starts, Rejoin waits for the player's view; while still
						// disconnected this retries every frame.
						bool ret = PhotonNetwork.ReconnectAndRejoin();
						if (ret) {
								Debug.Log("重连");
								StartCoroutine(Rejoin());
						}
				}
		}

		private void LateUpdate()
		{
				// The refresh timer counts down by frame time and fires at or below zero; with 3
				// alive it fires once a second, below 3 every 0.05 s.
				if (gameRunTime > 20f || playerLiveCount > 1) {
						if (refreshPlayerLiveCountTime < 0) {
								refreshPlayerLiveCountTime = refreshPlayerLiveCountTimeMax;
								RefreshPlayerCount();
						}
				}
				if (playerLiveCount < 3) {
						refreshPlayerLiveCountTimeMax = 0.05f;
				}

				refreshPlayerLiveCountTime -= Time.deltaTime;
		}

		private void RefreshPlayerCount()
		{
				GameObject[] _playerArray = GameObject.FindGameObjectsWithTag("Player");
				// Only Player-tagged objects whose LivePlayerManager is not dead are counted.
				playerLiveCount = 0;
				for (int i = 0; i < _playerArray.Length; i++) {
						LivePlayerManager _playerManager = _playerArray[i].GetComponent<LivePlayerManager>();
						if (_playerManager && !_playerManager.isDeath) {
								playerLiveCount++;
						}
				}

				// The win fires once, the first time the count falls to 1 after exceeding 1; the
				// result is stored with flag 1 and includes LIVE_GOLD_FIR.
				if (!isGameOver && playerLiveCount == 1 && playerLiveCountMax > 1) {
						isGameOver = true;
						ServiceManager.GetInsctance().GetService().UpdatePlayerResultData(CalcResult(), playerKillCount, 1);
						_liveGameOverUI.OpenOverView("恭喜恭喜！全场最佳！",
						PhotonNetwork.player.NickName, playerLiveCount, playerKillCount, CalcResult());
				}

				// The maximum is raised after the check, so the check uses earlier refreshes only.
				if (playerLiveCount > playerLiveCountMax) {
						playerLiveCountMax = playerLiveCount;
				}
		}

		void CreateProps2()
		{
				// Makes one roll per call, stepping the prop index, then the point, then the
				// house; the timer resets only when a prop spawns.
				createPropsTime += serverDeltaTime;
				if (createPropsTime > LiveConfig.LIVE_REFRESH_PROPS_TIME && createIndex < liveHouseList.Length) {
						if (createj < liveHouseList[createIndex].createPropPoints.Length) {
								if (createi < ServiceDataManager.propsServerDataList.Count) {
										Vector3 createPoint = liveHouseList[createIndex].createPropPoints[createj].transform.position;
										bool isInstan = InstantiateProp(createPoint, ServiceDataManager.propsServerDataList[createi]);
										if (isInstan) {
												createPropsTime = 0;
												Debug.Log("创建");
										}
										createi++;
								} else {
										createi = 0;
										createj++;
								}
						} else {
								createIndex++;
								createj = 0;
						}
				}
		}

		void CreateProps()
		{
				// Every LIVE_REFRESH_PROPS_TIME server seconds one house gets a roll per prop
				// entry at each point: 4 points and 3 entries give 12 rolls; spawning stops after
				// the last house.
				createPropsTime += serverDeltaTime;
				if (createPropsTime > LiveConfig.LIVE_REFRESH_PROPS_TIME && createIndex < liveHouseList.Length) {
						createPropsTime = 0;
						for (int i = 0; i < liveHouseList[createIndex].createPropPoints.Length; i++) {
								for (int j = 0; j < ServiceDataManager.propsServerDataList.Count; j++) {
										Vector3 createPoint = liveHouseList[createIndex].createPropPoints[i].transform.position;
										InstantiateProp(createPoint, ServiceDataManager.propsServerDataList[j]);
								}
						}
						createIndex++;
				}
		}

		private bool InstantiateProp(Vector3 createPoint, PropsServerData psd)
		{
				bool isInstan = false;
				// Spreads props up to one unit in x and z; y stays the point's height.
				createPoint.x += UnityEngine.Random.Range(-1f, 1f);
				createPoint.z += UnityEngine.Random.Range(-1f, 1f);
				// Random.value lies in 0..1, so a dropChance of 0.2 spawns about one time in five.
				if (UnityEngine.Random.value < psd.dropChance) {//生成几率判断
						isInstan = true;
						// A scene object belongs to the room, not to the master that made it; it
						// lies rotated 90 degrees about z.
						PhotonNetwork.InstantiateSceneObject(
								psd.propName,
								createPoint,
								Quaternion.Euler(new Vector3(0, 0, 90)), 0, null
						);
				}
				return isInstan;
		}
		void InstantiateProp3(Vector3 createPoint, string createPropName)
		{
				createPoint.x += UnityEngine.Random.Range(-1f, 1f);
				// Unlike InstantiateProp, the height is forced to LIVE_PROPS_Y_VALUE.
				createPoint.y = LiveConfig.LIVE_PROPS_Y_VALUE;
				createPoint.z += UnityEngine.Random.Range(-1f, 1f);
				float odds = 0;
				// Names not listed keep odds 0 and never spawn.
				switch (createPropName) {
				case "MedicineProps":
						odds = 0.10f;
						break;
				case "FoodProps":
						odds = 0.15f;
						break;
				case "WeaponsProps":
						odds = 0.25f;
						break;
				case "SA_Wep_AssaultRifle01":
						odds = 0.22f;
						break;
				case "SA_Wep_DoublebarrelShotgun":
						odds = 0.18f;
						break;
				case "SA_Wep_Rifle02":
						odds = 0.12f;
						break;
				case "SA_Wep_Katana":
						odds = 0.3f;
						break;
				case "SA_Wep_SledgeHammer":
						odds = 0.3f;
						break;
				}

				if (UnityEngine.Random.value < odds) {
						PhotonNetwork.InstantiateSceneObject(
								createPropName,
								createPoint,
								Quaternion.Euler(new Vector3(0, 0, 90)), 0, null
						);
				}
		}

		void CreateProps_bak2()
		{
				// On one timer tick this fills every remaining house: each point gets three 50%
				// tries, and 70% of spawns take propsArray 0..2 (the int range excludes 3), the
				// rest index 3 upward.
				if (createPropsTime > LiveConfig.LIVE_REFRESH_PROPS_TIME) {
						createPropsTime = 0;
						float _rate = UnityEngine.Random.value;
						while (createIndex < liveHouseList.Length) {
								for (int i = 0; i < liveHouseList[createIndex].createPropPoints.Length; i++) {
										for (int j = 0; j < 3; j++) {
												if (UnityEngine.Random.value > 0.5f) {
														Vector3 createPoint = liveHouseList[createIndex].createPropPoints[i].transform.position;
														createPoint.x += UnityEngine.Random.Range(-1f, 1f);
														createPoint.y = LiveConfig.LIVE_PROPS_Y_VALUE;
														createPoint.z += UnityEngine.Random.Range(-1f, 1f);
														if (UnityEngine.Random.value > 0.3f) {
																PhotonNetwork.InstantiateSceneObject(
																		propsArray[UnityEngine.Random.Range(0, 3)].name,
																		createPoint,
																		Quaternion.Euler(new Vector3(0, 0, 90)), 0, null
																);
														} else {
																PhotonNetwork.InstantiateSceneObject(
																		propsArray[UnityEngine.Random.Range(3, propsArray.Length)].name,
																		createPoint,
																		Quaternion.Euler(new Vector3(0, 0, 90)), 0, null
																);
														}
												}
										}
								}
								createIndex++;
						}
				}
		}

		void CreateProps_bak()
		{
				// Spawns one random prop in a 70 by 70 square around the origin while the count is
				// under LIVE_PROPS_COUNT.
				if (createPropsTime > LiveConfig.LIVE_REFRESH_PROPS_TIME) {
						createPropsTime = 0;
						float _rate = UnityEngine.Random.value;
						if (allPropsCount < LiveConfig.LIVE_PROPS_COUNT) {
								PhotonNetwork.InstantiateSceneObject(
										propsArray[UnityEngine.Random.Range(0, propsArray.Length)].name,
										new Vector3(UnityEngine.Random.Range(-35f, 35f), LiveConfig.LIVE_PROPS_Y_VALUE, UnityEngine.Random.Range(-35f, 35f)),
										Quaternion.Euler(new Vector3(0, 0, 90)), 0, null
								);
								allPropsCount++;
						}

						if (UnityEngine.Random.value > 0.5f && UnityEngine.Random.value > 0.3f) {

						}
				}
		}

		private void RefreshCount()
		{
				// Resets allPropsCount to the number of active Props-tagged objects.
				GameObject[] obj = GameObject.FindGameObjectsWithTag("Props");
				allPropsCount = 0;
				for (int i = 0; i < obj.Length; i++) {
						if (obj[i].activeInHierarchy) {
								allPropsCount++;
						}
				}
		}

		public virtual void OnPhotonPlayerConnected(PhotonPlayer other)
		{
				Debug.Log("玩家加入" + other.NickName);
				if (PhotonNetwork.isMasterClient) {
						Debug.Log("当前玩家为房主" + PhotonNetwork.player.NickName);
				}
		}

		public void OnPhotonPlayerDisconnected(PhotonPlayer other)
		{
				Debug.Log("断开连接" + other.NickName);
				if (PhotonNetwork.isMasterClient) {
						Debug.Log("当前玩家为房主 " + PhotonNetwork.player.NickName);

				}
		}

		public void Leave()
		{
				//退出前如果此游戏还没结束
				if (!isGameOver && playerLiveCount >= 1 && PhotonNetwork.player.IsLocal) {
						isGameOver = true;
				}
		}

		private void OnGUI()
		{

		}

		public void OnLeftRoom()
		{
				// Only an unfinished match is saved, so the next Start rejoins it.
				if (!isGameOver) {
						SaveValue();
				}
		}

		private void OnApplicationQuit()
		{
				if (!isGameOver) {
						SaveValue();
				}
		}



		/// <summary>
		/// 保存数据
		/// </summary>
		private void SaveValue()
		{
				// Writes everything Rejoin reads; LocalPlayerInstance must still exist, and the
				// rejoin flag is set last.
				LiveStaticValue.SetDisconnTime(LiveDate.GetNowTime());
				LiveStaticValue.SetPlayerViewId(LivePlayerManager.LocalPlayerInstance.GetPhotonView().viewID);
				LiveStaticValue.SetPlayerPosi(LivePlayerManager.LocalPlayerInstance.transform.position);
				LiveStaticValue.SetPlayerRotation(LivePlayerManager.LocalPlayerInstance.transform.eulerAngles);
				LiveStaticValue.SetHeath(LivePlayerManager.LocalPlayerInstance.GetComponent<LivePlayerManager>().Health);
				LiveStaticValue.SetStrength(LivePlayerManager.LocalPlayerInstance.GetComponent<LivePlayerManager>().Strength);
				LiveStaticValue.SetPlayerKillCount(playerKillCount);
				LivePlayerManager.LocalPlayerInstance.GetComponent<LivePropsManager>().OnDisConn();
				LiveStaticValue.SetClientReconnectAndRejoin(true);
		}

		public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
				// The view's owner writes createIndex; other clients take the received value, so
				// house progress follows the owner.
				if (stream.isWriting) {
						stream.SendNext(createIndex);
				} else {
						createIndex = (int)stream.ReceiveNext();
				}

		}
}
