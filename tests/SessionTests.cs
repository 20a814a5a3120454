/*
 * Integration tests that drive a freshly booted game host through HostTest's text commands and
 * check scene names, UI texts, local player state and the lines peer "bob" received. Most tests
 * begin with EnterMatch, which leaves "alice" landed in GameSceneBig with bob in the match. The
 * static helpers walk the player, pick up items, make bob hit the player, and flatten player state
 * into one string, so that rejoin and reconnect tests can compare before and after with a single
 * Assert.Equal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SessionTests : HostTest
{
    /// <summary>
    /// Path prefixes for the scene HUD, the confirm dialog, the launcher and the settings panel;
    /// tests append child names to them.
    /// </summary>
    const string S = "Canvas/SceneUI/", Box = "Dialogs/ConfirmBoxUI/Box", L = "Canvas/LiveLauncherUI/", P = "Canvas/Setting/SettingPanel";

    /// <summary>
    /// Evaluated on every use, not cached, so it follows whatever LocalPlayerInstance is at that
    /// moment, including after a rejoin or reconnect; it throws if no local player exists.
    /// </summary>
    static Transform Me => LivePlayerManager.LocalPlayerInstance.transform;

    /// <summary>
    /// Looked up by name on each access; its Received list holds the lines bob saw, and the tests
    /// search it for RPC, Instantiate and Destroy entries.
    /// </summary>
    static Peer Bob => Program.GetPeer("bob");

    // Walks with the move joystick onto a point, in a few straight legs.
    static void WalkTo(float x, float z)
    {
        // Takes at most four legs and returns silently if the point is still not reached. Each leg
        // divides by the larger axis gap, so the larger direction component is ±1: from (0,0) to
        // (8,-2), m=8 gives "move 1 -0.25 2".
        for (int i = 0; i < 4; i++)
        {
            float dx = x - Me.position.x, dz = z - Me.position.z, m = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dz));
            // Stops once both axis gaps are under 0.2.
            if (m < 0.2f)
            {
                return;
            }
            // The interpolated floats use CurrentCulture, which the HostTest constructor sets to
            // invariant, so they are written with a '.' decimal point.
            Do($"move {dx / m} {dz / m} {m / 4}");
        }
    }

    // Walks onto the nearest pickup of each type (the houses are filled 2 s after the start); their prop ids.
    static string[] PickUp(params PropType[] types)
    {
        // Waits before the first search, or the houses would still be empty.
        Do("wait 2");
        return types.Select(t =>
        {
            // Select is lazy but ToArray runs it in order, so each search measures from where the
            // previous walk ended. First throws if no pickup of that type exists.
            var item = UnityEngine.Object.FindObjectsOfType<LivePickupItem>().Where(p => p.type == t).OrderBy(p => Vector3.Distance(p.transform.position, Me.position)).First();
            WalkTo(item.transform.position.x, item.transform.position.z);
            // The id is read before the walk, and the result keeps the order of the requested
            // types.
            return item.propId;
        }).ToArray();
    }

    // What a rejoin has to bring back, as the local player has it now.
    static string State(string item = null)
    {
        // The string covers health, strength, position, rotation, kill count, weapon id, level and
        // ammo, armour ids (empty when not worn), and whether the given item is held.
        var m = Me.GetComponent<LivePlayerManager>();
        var p = Me.GetComponent<LivePropsManager>();
        var w = m.GetCurrWeapon();
        return $"{m.Health} {m.Strength} {Me.position} {Me.eulerAngles} kills {LiveGameManager.Instance.playerKillCount} weapon {w.weaponId} " +
            $"Lv{w.weaponLevel} {p.GetBullteCount(w.weaponId)} body {p.bodyDef?.defId} head {p.headDef?.defId} {item} {p.CheckPorpIsExists(item)}";
    }

    // The item slots of the HUD and the backpack.
    static string Slots() => string.Join("|", new[] { "Canvas/Packge", "Canvas/Weapons", "Canvas/Tool" }.SelectMany(p => Find(p).GetComponentsInChildren<Text>(true)).Select(t => t.text));

    /// <summary>
    /// Bob sends RPCBeHit to the local player's view, then a kill message on view 1. The f:, i: and
    /// s: prefixes give each argument's type. After one such hit, health reads 80.
    /// </summary>
    static void HitAndKill() => Do("peer rpc bob " + Me.GetComponent<PhotonView>().viewID + " RPCBeHit f:0.2 i:1 s:bob", "peer rpc bob 1 SetKillMessageRPC s:alice s:carol");

    /// <summary>
    /// Sends one click command per path, in the order given.
    /// </summary>
    static void Click(params string[] paths) => Do(paths.Select(p => "click " + p).ToArray());

    [Fact]
    public void LeaveAsksThenLoadsLauncher_FastJoinLoadsLauncherFast()
    {
        // Answering No on the leave dialog must keep the client in the room.
        EnterMatch();
        Click(S + "LeaveBtn");
        Assert.Equal("是否退出当前房间？", Text(Box + "/Text"));
        Click(Box + "/NoBtn");
        Assert.True(PhotonNetwork.inRoom);
        // Fast join matches by itself in "LauncherFast", into carol's open room, with no rejoin offer.
        Do("peer add carol", "peer room carol", "click " + S + "FastJoinBtn", "wait 1");
        Assert.Equal("LauncherFast", Engine.ActiveScene);
        Assert.Equal("carol-room", PhotonNetwork.room?.Name);
        Assert.Equal("放弃匹配", Text("Canvas/LauncherView/Btns/MatchingBtn/Text"));
        Assert.False(Active(Box));
        // Carol loads the match scene so that alice follows her into it. Confirming leave then
        // lands in the Launcher lobby with no dialog left open.
        Do("peer load carol GameSceneBig", "wait 1");
        Click(S + "LeaveBtn", Box + "/YesBtn");
        Do("wait 2");
        Assert.Equal("Launcher", Engine.ActiveScene);
        Assert.True(PhotonNetwork.insideLobby);
        Assert.False(Active(Box));
    }

    [Fact]
    public void RestartOffersRejoinThatRestoresThePlayerOnce()
    {
        EnterMatch();
        // The ids come back in the order weapon, body armour, head armour, consumable; ids[0] and
        // ids[3] are used below.
        var ids = PickUp(PropType.remoteWeapon, PropType.defBody, PropType.defHead, PropType.consumption);
        // Selects weapon slot 1 and holds the attack joystick for half a second, so the ammo count
        // is no longer full.
        Do("click Canvas/Weapons/ListTool/Weapon1", "joy AttackJoystick2 1 0", "wait 0.5", "joy AttackJoystick2 release");
        HitAndKill();
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        // The snapshot, the restart and the restore all run under this locale, so a decimal comma
        // must survive the rejoin round trip.
        CultureInfo.CurrentCulture = comma; // a device whose locale writes a decimal comma
        string before = State(ids[3]);
        Assert.Contains("kills 1 weapon " + ids[0], before);
        // The backreference rejects any space-bounded "n/n" with both numbers equal: " 30/30 "
        // would fail, while " 29/30 " passes.
        Assert.DoesNotMatch(@" (\d+)/\1 ", before); // a shot was fired
        string slots = Slots();
        // Restart triggers the rejoin offer. After Yes, both the state string and the slot texts
        // must match the earlier snapshot, and the flag is then cleared, so the offer appears only
        // once.
        Do("restart", "wait 2");
        Assert.Equal("是否重新加入游戏？", Text(Box + "/Text"));
        Do("click " + Box + "/YesBtn", "wait 2");
        Assert.Equal("GameSceneBig", Engine.ActiveScene);
        Assert.Equal(before, State(ids[3]));
        Assert.Equal(slots, Slots());
        Assert.False(LiveStaticValue.GetClientReconnectAndRejoin());
    }

    [Fact]
    public void RejoinAfterThePlayerTtlFailsQuietlyAndMatchingClearsTheFlag()
    {
        EnterMatch();
        // Waiting 9 s before Yes outlasts the player TTL. The rejoin fails and the client ends in
        // the Launcher outside any room, with no error shown.
        Do("restart", "wait 9", "click " + Box + "/YesBtn", "wait 1");
        Assert.Equal("Launcher", Engine.ActiveScene);
        Assert.False(PhotonNetwork.inRoom);
        Do("click Canvas/LauncherView/Btns/MatchingBtn", "wait 1");
        Assert.True(PhotonNetwork.inRoom);
        Assert.False(LiveStaticValue.GetClientReconnectAndRejoin());
    }

    [Fact]
    public void DroppedConnectionReconnectsAndRestores()
    {
        EnterMatch();
        HitAndKill();
        Do("move 1 0 1");
        string before = State();
        // Drop cuts the connection. Within 2 s the client must be back in the room with identical
        // state, and the name tag must be shown again.
        Do("drop", "wait 2");
        Assert.True(PhotonNetwork.inRoom);
        Assert.Equal(before, State());
        Assert.StartsWith("80 ", before);
        Assert.True(Active("Canvas/PlayerUI(Clone)/PlayerName"));
    }

    [Fact]
    public void SettingsPanelSetsJoysticksButtonsAndLanguage()
    {
        EnterMatch();
        var stick = ETCInput.GetControlJoystick("AttackJoystick2");
        var left = Find("Canvas/AttackBtnLeft").GetComponent<ETCButton>();
        // Defaults are a dead zone of 0.45 and a rotation speed of 7, and the sliders show the
        // same values.
        Assert.Equal((0.45f, 0.45f, 7f, 7f), (stick.axisX.deadValue, Find(P + "/AreaSlider").GetComponent<Slider>().value, stick.tmSpeed, Find(P + "/RotationSlider").GetComponent<Slider>().value));
        Assert.False(left.visible);
        Do("click Canvas/Setting/SettingBtn");
        Assert.True(Active(P));
        // The settings button both opens and closes the panel, so the last click applies and
        // closes it.
        Do("slide " + P + "/AreaSlider 0.6", "slide " + P + "/RotationSlider 10", "toggle " + P + "/AttackLeftToggle", "select " + P + "/Language 1", "click Canvas/Setting/SettingBtn");
        Assert.False(Active(P));
        // The area value sets both axes of AttackJoystick2, and rotation sets tmSpeed on both
        // attack joysticks.
        Assert.Equal((0.6f, 0.6f, 10f, 10f), (stick.axisX.deadValue, stick.axisY.deadValue, stick.tmSpeed, ETCInput.GetControlJoystick("AttackJoystick").tmSpeed));
        Assert.True(left.visible);
        Assert.Equal((0.6f, 10f, 1), (PlayerPrefs.GetFloat("AttackJoystickArea"), PlayerPrefs.GetFloat("JoystickRotation"), PlayerPrefs.GetInt("AttackBtnLeft")));
        Assert.Equal(SystemLanguage.English, LTLocalization.Language);
        Assert.Equal("Settings", Text("Canvas/Setting/SettingBtn/Text"));
        Do("click Canvas/Setting/SettingBtn", "select " + P + "/Language 0");
        Assert.Equal("设置", Text("Canvas/Setting/SettingBtn/Text"));
        // Unity logs "has no receiver" when a SendMessage finds no handler, so this asserts that
        // none of the panel's messages went unhandled.
        Assert.False(Logged("has no receiver"));
    }

    [Fact]
    public void QuickVoicePlaysOnEveryClient()
    {
        EnterMatch();
        const string mic = "Canvas/Tool/mic";
        Click(mic);
        Assert.True(Active(mic + "/Child"));
        Click(mic);
        Assert.False(Active(mic + "/Child"));
        // Buttons Btn1 to Btn3 map to index 0 to 2. Each press closes the menu, plays Speak{i}
        // locally and sends PlaySpeak with that index to bob.
        for (int i = 0; i < 3; i++)
        {
            Click(mic, mic + "/Child/Btn" + (i + 1));
            Assert.False(Active(mic + "/Child"));
            Assert.Equal("Net_Player/LivePlayer:Speak" + i, Engine.AudioLog.Last());
            Assert.Equal("RPC PlaySpeak(view " + Me.GetComponent<PhotonView>().viewID + ") [" + i + "]", Bob.Received.Last(l => l.Contains("PlaySpeak")));
        }
        Do("peer spawn bob", "peer rpc bob 2001 PlaySpeak i:2");
        // Four plays means the three local ones plus the one from bob's remote RPC.
        Assert.Equal(4, Engine.AudioLog.Count(a => a.EndsWith(":Speak2") || a.EndsWith(":Speak1") || a.EndsWith(":Speak0")));
    }

    static bool Skinned(GameObject model)
    {
        var r = model.GetComponent<SkinnedMeshRenderer>();
        // True only when both the mesh and the main texture are named "Default"; a missing mesh or
        // texture gives false through ?.
        return r.sharedMesh?.name == "Default" && r.material.GetTexture("_MainTex")?.name == "Default";
    }

    [Fact]
    public void SkinIsAppliedOnEveryClientAndOnADummy()
    {
        EnterMatch();
        int id = Me.GetComponent<PhotonView>().viewID;
        Assert.True(Skinned(Me.Find("ModelRoot/Model").gameObject));
        Assert.Contains("RPC SetPlayerSkinShow(view " + id + ") [\"Default\", \"Default\"]", Bob.Received);
        Do("peer spawn bob");
        // Bob's spawned avatar (view 2001) stays unskinned until his own SetPlayerSkinShow
        // arrives.
        Assert.False(Skinned(Find("#2001/ModelRoot/Model")));
        Do("peer rpc bob 2001 SetPlayerSkinShow s:Default s:Default");
        Assert.True(Skinned(Find("#2001/ModelRoot/Model")));
        // The item 假人 (0006): two picked up, each use places a LiveDummy that wears the owner's skin for 15 s.
        var at = Me.position + new Vector3(2, 0.5f, 0);
        // Two pickups are placed on the same spot, so one walk collects both.
        PhotonNetwork.InstantiateSceneObject("Net_Pickup/PropsBody", at, Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Net_Pickup/PropsBody", at, Quaternion.identity, 0, null);
        WalkTo(at.x, at.z);
        Click("Canvas/Tool/ListTool/Food");
        Do("wait 3.1");
        // Using the item takes a little over 3 s, and the count drops from 2 to 1.
        Assert.Equal("1", Text("Canvas/Tool/ListTool/Food/Count"));
        Click("Canvas/Tool/ListTool/Food");
        Do("wait 3.1");
        var dummies = UnityEngine.Object.FindObjectsOfType<LiveDummy>();
        Assert.Equal(2, dummies.Length);
        var dummy = dummies[0];
        int dummyId = dummy.photonView.viewID;
        Assert.True(Skinned(dummy.transform.Find("Model").gameObject));
        Assert.Contains(Bob.Received, l => l.StartsWith("Instantiate Net_Other/LiveDummy (view " + dummyId + ")"));
        Assert.Contains("RPC SetPlayerSkinShow(view " + dummyId + ") [\"Default\", \"Default\"]", Bob.Received);
        Do("wait 12");
        Assert.False(dummy.gameObject.activeSelf); // back in LivePool
        Assert.Contains("Destroy view " + dummyId, Bob.Received);
    }

    /// <summary>
    /// Alpha of the House3 ceiling material; 0.4 while the player is inside and 1 once outside.
    /// </summary>
    static float RoofAlpha() => Find("Scene/House3/Ceiling").GetComponent<Renderer>().material.color.a;

    static string Floor(string ceiling)
    {
        var r = Find("Scene/HouseBest/" + ceiling).GetComponent<MeshRenderer>();
        // Returns e.g. "True Mobile/Diffuse": whether the renderer is enabled, then the first
        // material's shader.
        return r.enabled + " " + r.materials[0].shader.name;
    }

    [Fact]
    public void HouseRoofFadesAndBestHouseSwitchesFloors()
    {
        EnterMatch();
        WalkTo(-30, -30);
        Do("wait 0.5");
        Assert.Equal(0.4f, RoofAlpha(), 3);
        WalkTo(-20, -30);
        Do("wait 0.5");
        Assert.Equal(1f, RoofAlpha(), 3);
        WalkTo(30, -30);
        Assert.Equal(("True Mobile/Diffuse", "False Mobile/Diffuse"), (Floor("Ceiling"), Floor("Ceiling2")));
        // Raises the player directly instead of walking, to stand as on the upper floor. Then the
        // lower ceiling switches to the stencil shader and the upper one is enabled.
        Me.position = new Vector3(30, 5, -30); // as on the upper floor
        Do("wait 0.1");
        Assert.Equal(("True Custom/Stencil Object", "True Mobile/Diffuse"), (Floor("Ceiling"), Floor("Ceiling2")));
        WalkTo(30, -20);
        Assert.Equal(("True Mobile/Diffuse", "True Mobile/Diffuse"), (Floor("Ceiling"), Floor("Ceiling2")));
    }

    [Fact]
    public void UnansweredMasterIsReplacedByTheLowestPing()
    {
        const string B = "Canvas/LauncherView/Btns/";
        Register();
        // Bob owns the room and publishes the lower ping, 10. Alice matches into it and follows
        // bob into the match scene.
        Do("peer add bob", "peer room bob", "peer prop bob livePing i:10", "click " + B + "MatchingBtn", "wait 1", "peer load bob GameSceneBig");
        for (int i = 0; i < 3; i++)
        {
            // Polls for up to 5 s until bob has received i+1 MasterMessage RPCs, then has him
            // answer with AddValue. After three rounds he stops answering.
            for (int n = 0; n < 50 && Bob.Received.Count(l => l.StartsWith("RPC MasterMessage")) <= i; n++)
            {
                Do("wait 0.1");
            }
            Do("peer rpc bob 3 AddValue");
        }
        Assert.False(PhotonNetwork.isMasterClient);
        // Unanswered now: bob's published ping is the lowest, but he is the master that no longer answers.
        Do("wait 3");
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.True(Logged("切换主机alice"));
        Assert.Contains("Master #02 'alice'", Bob.Received);
    }

    [Fact]
    public void LauncherChoicesAreKeptAndPickTheTeamMode()
    {
        // Launcher dropdown choices made before matching; EnterMatch must keep them and start team
        // mode.
        Do("wait 2", "select " + L + "DropMode 2", "select " + L + "DropServer 1");
        var me = EnterMatch();
        Assert.IsType<LiveTeamMode>(LiveGameManager.Instance._GameMode);
        Assert.Equal(PunTeams.Team.blue, PhotonNetwork.player.GetTeam());
        // In PUN's team enum, 1 is red and 2 is blue. CheckHit allows hitting bob only while he is
        // on another team, and never the player's own object.
        Do("peer spawn bob", "peer prop bob team i:1");
        var check = me.gameObject.AddComponent<LiveWeaponCheck>();
        var bob = Find("#2001");
        Assert.True(check.CheckHit(bob));
        Do("peer prop bob team i:2");
        Assert.False(check.CheckHit(bob));
        Assert.False(check.CheckHit(me.gameObject));
        Click(S + "LeaveBtn", Box + "/YesBtn");
        Do("wait 1");
        // After leaving, the launcher labels still show the chosen server and mode.
        Assert.Equal(("亚洲", "团队"), (Text(L + "DropServer/Label"), Text(L + "DropMode/Label")));
        // Offline plays by the base rules, and its player is made.
        Do("select " + L + "DropMode 3", "click Canvas/LauncherView/Btns/MatchingBtn", "peer leave bob", "peer join bob", "wait 10.5");
        Assert.IsType<LiveLiveMode>(LiveGameManager.Instance._GameMode);
        Assert.Equal("alice", LivePlayerManager.LocalPlayerInstance.GetComponent<PhotonView>().owner.NickName);
    }

    [Fact]
    public void HelpersLogPolygonTestCloudAnswerAndFillARankRow()
    {
        // Triggers the cloud test call through the gui command; only the logged failure for the
        // missing function 'MyTest' is checked.
        Do("wait 2", "gui 云逻辑", "wait 0.5");
        Assert.True(Logged("调用失败, 失败原因为： cloud function 'MyTest' doesn't exist"));
        // The name, the fifth value and the sixth value, with "%" appended, land in the three
        // checked texts.
        Find("Canvas/RankItem").GetComponent<RankItemView>().SetItemValue("1", "alice", "3", "12", "20", "15");
        Assert.Equal(("alice", "20", "15%"), (Text("Canvas/RankItem/NameText"), Text("Canvas/RankItem/PlayCount"), Text("Canvas/RankItem/BestProportion")));
        EnterMatch();
        // Key t logs whether the TestPolygon point lies inside the polygon. It is True at first
        // and False once P moves to (40,0,60).
        Do("key t");
        Assert.Equal("True", Engine.Console.Last());
        Find("TestPolygon/P").transform.position = new Vector3(40, 0, 60);
        Do("key t");
        Assert.Equal("False", Engine.Console.Last());
    }

    [Fact]
    public void SavedPropStringRoundTrips()
    {
        // With empty lists and null armour, nothing is saved and the list reads back as null.
        LiveStaticValue.SetPlayerProps(new List<PlayerProp>(), new List<LiveWeaponBase>(), null, null);
        Assert.Null(LiveStaticValue.GetPlayerPropsList());
        var gun = Engine.NewPrefab("gun").AddComponent<LiveWeaponGun1>();
        (gun.photonViewId, gun.weaponId, gun.weaponLevel, gun.bullteCountCurr) = (1003, "1003", 2, 4);
        var head = Engine.NewPrefab("head").AddComponent<LiveDefBase>();
        (head.photonViewId, head.defId) = (1004, "2015");
        // Rows come out as "viewId propId count otherValue". Plain props get view 0 and value 0.
        // The gun row carries its level and ammo, and the head row carries its defId followed by 0
        // 0.
        LiveStaticValue.SetPlayerProps(new List<PlayerProp> { new PlayerProp("0001", 3), new PlayerProp("0009", 1) }, new List<LiveWeaponBase> { gun }, null, head);
        Assert.Equal(new[] { "0 0001 3 0", "0 0009 1 0", "1003 1003 2 4", "1004 2015 0 0" },
            LiveStaticValue.GetPlayerPropsList().Select(p => $"{p.photonViewid} {p.propId} {p.count} {p.otherValue}"));
    }

    [Fact]
    public void RejoinIsOfferedWithin14SecondsAndNoClearsIt()
    {
        // A timestamp 15 s old. BiJiao is true for now but false for this one and for an empty
        // string.
        string old = DateTime.Now.AddSeconds(-15).ToString("yyyy-MM-dd HH:mm:ss");
        Assert.Equal((true, false, false), (LiveDate.BiJiao(LiveDate.GetNowTime()), LiveDate.BiJiao(old), LiveDate.BiJiao("")));
        LiveStaticValue.SetClientReconnectAndRejoin(true);
        // With a stale disconnect time, no rejoin dialog appears even though the flag is set.
        LiveStaticValue.SetDisconnTime(old);
        Do("wait 2");
        Assert.False(Active(Box));
        LiveStaticValue.SetDisconnTime(LiveDate.GetNowTime());
        Do("restart", "wait 2");
        Assert.True(Active(Box));
        // Answering No clears the flag, so the next restart shows no dialog.
        Click(Box + "/NoBtn");
        Assert.False(LiveStaticValue.GetClientReconnectAndRejoin());
        Do("restart", "wait 2");
        Assert.False(Active(Box));
    }

    [Fact]
    public void SettingsStartFromSavedValues()
    {
        // Saved before the match starts, so the settings must load from them. The right attack
        // button must show, and the left one must stay hidden.
        PlayerPrefs.SetFloat("AttackJoystickArea", 0.3f);
        PlayerPrefs.SetFloat("JoystickRotation", 12);
        PlayerPrefs.SetInt("AttackBtnRight", 1);
        EnterMatch();
        var stick = ETCInput.GetControlJoystick("AttackJoystick2");
        Assert.Equal((0.3f, 12f, 12f), (stick.axisY.deadValue, stick.tmSpeed, ETCInput.GetControlJoystick("AttackJoystick").tmSpeed));
        Assert.Equal((true, true, false), (Find(P + "/AttackRightToggle").GetComponent<Toggle>().isOn, Find("Canvas/AttackBtnRight").GetComponent<ETCButton>().visible,
            Find("Canvas/AttackBtnLeft").GetComponent<ETCButton>().visible));
    }
}
