/*
 * Exercises the launcher scene: the startup display and lobby connection, name registration and
 * its checks, matching into a room and the master's game start, region choice, the exit and rejoin
 * dialogs, and refusals to match. Reboot edits the JSON store that BmobCloud reads and boots the
 * host again on the same data directory, so a fact can check what a fresh start reads from it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LauncherTests : HostTest
{
    const string V = "Canvas/LauncherView/", B = V + "Btns/", Match = "click " + B + "MatchingBtn";
    /// <summary>
    /// Shared confirm dialog used by exit, rejoin and leave.
    /// </summary>
    const string Box = "Dialogs/ConfirmBoxUI/Box/";

    [Fact]
    public void StartShowsVersionNoticeAndConnects()
    {
        Do("wait 2");
        Assert.Equal("版本号：3.0", Text(V + "Btns/Version"));
        Assert.StartsWith("公告\n", Text(V + "SystemMessageBackground/SystemMessage"));
        Assert.False(Active(V + "LoadMask"));
        Assert.True(Active(V + "TutorialMask"));
        Assert.True(Active(V + "Btns/InputName"));
        Assert.Equal("：0", Text(V + "Btns/Gold/GoldText"));
        Assert.True(PhotonNetwork.insideLobby);
        Assert.Equal(4, ServiceDataManager.loadCount);
        Do("click " + V + "TutorialMask/CloseBtn");
        Assert.False(Active(V + "TutorialMask"));
    }

    [Fact]
    public void NewNameMakesThisDevicesPlayerShownOnNextStart()
    {
        Register("小明");
        Assert.Equal("新建角色成功！", Text(Msg));
        Assert.False(Active(B + "InputName"));
        Assert.Equal("小明", Text(B + "PlayerName"));
        Assert.Equal("小明", PhotonNetwork.playerName);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)Store()["Player"][0]["deviceId"]);
        // Gold is set straight in the store, and the restart shows it, so the launcher reads the
        // player row at boot.
        Reboot(s => s["Player"][0]["gold"] = 42);
        Assert.Equal("小明", Text(B + "PlayerName"));
        Assert.Equal("：42", Text(B + "Gold/GoldText"));
        Assert.False(Active(B + "InputName"));
    }

    [Fact]
    public void MatchCreatesRoomAndMasterStartsGameAfterWaitTime()
    {
        Register("小明");
        Do(Match);
        var room = PhotonNetwork.room;
        Assert.True(PhotonNetwork.isMasterClient);
        // PlayerTtl is in milliseconds, so 8000 keeps a dropped player's slot for 8 seconds.
        Assert.Equal((20, 8000, (object)0), (room.MaxPlayers, room.PlayerTtl, room.CustomProperties["Mode"]));
        Assert.Equal("放弃匹配", Text(B + "MatchingBtn/Text"));
        // Nine seconds with two players starts nothing, nor does more waiting alone; once that
        // time has passed, amy joining again starts the game at once and closes the room.
        Do("peer add amy", "peer join amy", "wait 9");
        Assert.Equal("Launcher", SceneManager.GetActiveScene().name);
        Do("peer leave amy", "wait 1.5");
        Assert.Equal("Launcher", SceneManager.GetActiveScene().name);
        Do("peer join amy");
        Assert.Equal("GameSceneBig", SceneManager.GetActiveScene().name);
        Assert.False(room.IsOpen);
    }

    [Fact]
    public void RegionIsSavedDisconnectsAndIsRestoredOnRestart()
    {
        Register("小明");
        // Changing region while matching saves the choice and leaves the room; after a restart the
        // dropdown is back at index 2.
        Do(Match, "select " + B + "DropdownServer 2");
        Assert.Equal(2, PlayerPrefs.GetInt("selectServerValue"));
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(Logged("离开房间"));
        Assert.Equal("匹配", Text(B + "MatchingBtn/Text"));
        Do("restart", "wait 2");
        Assert.Equal(2, Find(B + "DropdownServer").GetComponent<UnityEngine.UI.Dropdown>().value);
        Assert.Equal("日本", Text(B + "DropdownServer/Label"));
    }

    [Fact]
    public void ExitAsksAndOnlyYesQuits()
    {
        Do("wait 2", "click " + B + "ExitBtn");
        Assert.Equal("是否真的退出游戏？", Text(Box + "Text"));
        Do("click " + Box + "NoBtn");
        Assert.False(Active(Box + "Text"));
        Assert.False(Engine.QuitRequested);
        Assert.True(Active(B + "MatchingBtn"));
        Do("click " + B + "ExitBtn", "click " + Box + "YesBtn");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void QuitInMatchOffersRejoinYesRejoinsNoClearsFlag()
    {
        EnterMatch();
        string room = PhotonNetwork.room.Name;
        // Restarting mid-match brings up the rejoin dialog; Yes returns to the same room and No
        // clears the rejoin flag.
        Do("restart", "wait 2");
        Assert.Equal("是否重新加入游戏？", Text(Box + "Text"));
        Do("click " + Box + "YesBtn", "wait 1");
        Assert.Equal(room, PhotonNetwork.room?.Name);
        Do("restart", "wait 2");
        Assert.True(Active(Box + "Text"));
        Do("click " + Box + "NoBtn", "wait 1");
        Assert.False(LiveStaticValue.GetClientReconnectAndRejoin());
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void NameMustBeNonEmptyAtMostSixAndFree()
    {
        // Another device owns the first name, so it counts as taken.
        Reboot(s => s["Player"].AsArray().Add(new JsonObject { ["playerName"] = "阿强", ["deviceId"] = "other", ["gold"] = 5 }));
        // Each attempt's message is checked in turn: a blank name, seven characters, the taken
        // name, then six characters with spaces, which are trimmed and stored.
        foreach (var (name, error) in new[] { ("\"   \"", "名字不能为空!"), ("一二三四五六七", "名字不能超过6个字呢！"), ("阿强", "该名称已存在！"), ("\" 一二三四五六 \"", "新建角色成功！") })
        {
            Do("type " + B + "InputName/InputField " + name, "click " + B + "InputName/EnterName", "wait 0.2");
            Assert.Equal(error, Text(Msg));
        }
        Assert.Equal(new[] { "阿强", "一二三四五六" }, Store()["Player"].AsArray().Select(p => (string)p["playerName"]));
        Assert.Equal("一二三四五六", Text(B + "PlayerName"));
    }

    [Fact]
    public void OldVersionPluginOrNegativeGoldCannotMatch()
    {
        Register("小明");
        // Each case edits the store and reboots; a version other than 3.0, a Plugin remark or
        // negative gold each blocks matching and leaves the button idle.
        foreach (var (edit, error) in new (Action<JsonObject>, string)[]
        {
            (s => s["Version"][0]["version"] = "3.1", "客户端版本不一致，请先更新游戏。"),
            (s => { s["Version"][0]["version"] = "3.0"; s["Player"][0]["Remark"] = "Plugin"; }, "疑似使用非正常版本，请联系官方确认。"),
            (s => { s["Player"][0]["Remark"] = ""; s["Player"][0]["gold"] = -1; }, "疑似使用非正常版本，请联系官方确认。"),
        })
        {
            Reboot(edit);
            Do(Match);
            Assert.Equal(error, Text(Msg));
            Assert.False(PhotonNetwork.inRoom);
            Assert.Equal("匹配", Text(B + "MatchingBtn/Text"));
        }
        // Without the device-id file, a version mismatch is reported at startup and the name input
        // stays hidden.
        File.Delete(Path.Combine(dataDir, "device-id"));
        Reboot(s => s["Version"][0]["version"] = "3.1");
        Assert.Equal("客户端版本不一致，请先更新游戏。", Text(Msg));
        Assert.False(Active(B + "InputName"));
    }

    [Fact]
    public void MatchInRoomLeavesItAndNoRoomIn10SecondsReloadsMenu()
    {
        Register("小明");
        // Bob already has a room, so matching joins it as a non-master, and pressing Match again
        // leaves it.
        Do("peer add bob", "peer room bob", Match);
        Assert.Equal("bob-room", PhotonNetwork.room.Name);
        Assert.False(PhotonNetwork.isMasterClient);
        Do(Match);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal("匹配", Text(B + "MatchingBtn/Text"));
        var view = Find(V + "Btns");
        // With the server off, matching still waits 9.5 seconds in; by 10.5 the failure shows, the
        // launcher view is rebuilt and a second connect is logged.
        Do("wait 1", "server off", Match, "wait 9.5");
        Assert.Equal("等待中...", Text(B + "MatchingBtn/Text"));
        Assert.False(Active(Msg));
        Do("wait 1");
        Assert.Equal("网络繁忙，匹配失败！", Text(Msg));
        Assert.NotEqual(view, Find(V + "Btns"));
        Assert.Equal(2, Engine.Console.Count(l => l == "连接ToPhoton"));
        Assert.Equal("匹配", Text(B + "MatchingBtn/Text"));
    }

    [Fact]
    public void BackInLauncherDataIsNotLoadedAgain()
    {
        EnterMatch();
        // Leaving the match returns to the launcher without reloading data: loadCount stays at its
        // maximum and no error is logged.
        Do("click Canvas/SceneUI/LeaveBtn", "click " + Box + "YesBtn", "wait 2");
        Assert.Equal("Launcher", SceneManager.GetActiveScene().name);
        Assert.Equal(ServiceDataManager.loadCountMax, ServiceDataManager.loadCount);
        Assert.DoesNotContain(Engine.Console, l => l.StartsWith("[Error]"));
        Assert.False(Active(V + "LoadMask"));
        Assert.Equal("alice", Text(B + "PlayerName"));
        Assert.True(PhotonNetwork.insideLobby);
    }

    // Edits the Bmob store file, then starts the host again on this data dir, as a new process would.
    void Reboot(Action<JsonObject> edit)
    {
        var s = Store();
        edit(s);
        // Written before booting so the new host reads the edited data.
        File.WriteAllText(BmobCloud.StorePath, s.ToJsonString());
        Program.Boot(dataDir);
        Do("wait 2");
    }
}
