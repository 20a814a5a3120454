/*
 * Runs combat end to end through the host. Each fact calls Fight to enter a match as master with a
 * spawned peer, bob, and drops pickups at the local player's feet. It then drives the UI, joystick
 * and peer commands through Do and checks player state, UI text, the audio and console logs and
 * the RPC lines bob received. Sent counts lines in bob's log, so its counts add up over a whole
 * fact, and Until polls for effects whose timing varies. Later facts pin the formulas for
 * settlement gold, damage scaling, grenade falloff and the poison circle stages.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class CombatTests : HostTest
{
    /// <summary>
    /// Path prefixes into the scene: W is the weapon slot list, T the tool slot list, Over the
    /// game-over panel and Feed the kill-message text.
    /// </summary>
    const string W = "Canvas/Weapons/ListTool/", T = "Canvas/Tool/ListTool/", Over = "Canvas/GameOver/", Feed = "Canvas/SceneUI/KillMessage";
    /// <summary>
    /// Do command that flips the settings toggle; the gun and wood facts flip it after opening
    /// settings and before pressing AttackBtnLeft.
    /// </summary>
    const string LeftBtn = "toggle Canvas/Setting/SettingPanel/AttackLeftToggle";
    /// <summary>
    /// Set by Fight; the local player's manager.
    /// </summary>
    LivePlayerManager me;
    Peer bob;

    /// <summary>
    /// Looked up on each use as the first player whose view is not owned here, so First throws if
    /// bob's player has not spawned yet.
    /// </summary>
    LivePlayerManager Bob => UnityEngine.Object.FindObjectsOfType<LivePlayerManager>().First(p => !p.photonView.isMine);
    int BobId => Bob.photonView.viewID;
    /// <summary>
    /// Re-read on each use, so it follows the player as it moves.
    /// </summary>
    Vector3 At => me.transform.position;

    // In a match as master with bob's player 4 ahead (counted, as bob's own game does), the given pickups at my feet.
    void Fight(params string[] pickups)
    {
        // The count RPC is sent to view 1 as bob's own game would send it, so the master counts
        // bob's player too.
        me = EnterMatch();
        Do("peer spawn bob", "peer rpc bob 1 ChangePlayerCountRPC i:1");
        bob = Program.GetPeer("bob");
        foreach (var p in pickups)
        {
            // Scene objects belong to the room rather than a player, and in PUN only the master
            // client may create them, which Fight has already made the local player.
            PhotonNetwork.InstantiateSceneObject("Net_Pickup/" + p, At, Quaternion.identity, 0, null);
        }
        // The short wait lets the player touch the pickups at its feet so they are in the bag
        // before the fact goes on.
        Do("wait 0.2");
    }

    /// <summary>
    /// Counts bob's received lines containing the fragment; the log is not cleared within a fact,
    /// so the sword fact expects 1 and then 2 for the same hit text.
    /// </summary>
    int Sent(string part) => bob.Received.Count(l => l.Contains(part));

    void Until(Func<bool> done)
    {
        // Stops as soon as done holds; after 60 tries, 6 seconds of game time, it returns without
        // failing and leaves the following assertions to report the miss.
        for (int i = 0; i < 60 && !done(); i++) Do("wait 0.1");
    }

    static string[] Texts(string parent, params string[] names) => names.Select(n => Text(parent + n)).ToArray();

    /// <summary>
    /// The first Player row of the stored JSON, which these facts take as the local account.
    /// </summary>
    static JsonNode Backend() => Store()["Player"][0];

    /// <summary>
    /// Gold, kill count, win count and play count in that order, so one array comparison checks a
    /// settlement.
    /// </summary>
    static int[] Result(JsonNode p) => new[] { (int)p["gold"], (int)p["killCount"], (int)p["winCount"], (int)p["playCount"] };

    /// <summary>
    /// Do command that moves bob's player to p's x and z at ground height 0.
    /// </summary>
    string Place(Vector3 p) => $"peer move bob {BobId} {p.x} 0 {p.z}";

    [Fact]
    public void GunFiresAtItsIntervalHitsThePeerAndReloadsFromAnAmmoBox()
    {
        Fight("WeasAssaultRifle01");
        var gun = me.GetComponentInChildren<LiveWeaponGun1>(true);
        // Equips the rifle, shows the left attack button and holds fire for half a second; the
        // asserts pin this to four shots, 30 − 4 = 26 bullets, four hits and four tracers.
        Do("click " + W + "Weapon1", "click Canvas/Setting/SettingBtn", LeftBtn, "button AttackBtnLeft down", "wait 0.5", "button AttackBtnLeft up", "wait 0.5");
        Assert.Equal(26, gun.bullteCountCurr);
        Assert.Equal("26/30", Text(W + "Weapon1/Count"));
        // Each hit reaches bob as RPCBeHit on his view with damage 0.08, weapon level 1 and the
        // shooter's name.
        Assert.Equal(4, Sent($"RPC RPCBeHit(view {BobId}) [0.08, 1, \"alice\"]"));
        Assert.Equal(4, Sent("RPC ShowBullte"));
        // Tracers are pooled under their prefab name; after the burst all are back in the pool
        // inactive, and the first one ended near bob's chest, 1.4 above his feet.
        var tracers = LivePool.Instance.dictionaryPool["Net_Other/BulletGun2"];
        Assert.NotEmpty(tracers);
        Assert.All(tracers, b => Assert.False(b.activeSelf));
        Assert.InRange(Vector3.Distance(tracers[0].transform.position, Bob.transform.position + Vector3.up * 1.4f), 0, 0.8f);

        // Another 4.8 seconds of fire empties the magazine; with no ammo box in the bag the
        // need-reload sound plays and the message asks for one.
        Do("button AttackBtnLeft down", "wait 4.8", "button AttackBtnLeft up");
        Assert.Equal(0, gun.bullteCountCurr);
        Assert.Contains("Net_Player/LivePlayer:NeedReload", Engine.AudioLog);
        Assert.Equal("弹药箱 数量不足！请先寻找 弹药箱", Text(Msg));
        // An ammo box at the feet turns the next press into a reload instead of a shot; 1.2
        // seconds later the gun is full and prop 0003 is gone from the bag.
        PhotonNetwork.InstantiateSceneObject("Net_Pickup/PropsWeapons", At, Quaternion.identity, 0, null);
        Do("wait 0.2", "button AttackBtnLeft down", "button AttackBtnLeft up");
        Assert.Equal(1, Sent("RPC PlayReloadButtle"));
        Do("wait 1.2");
        Assert.Equal("30/30", Text(W + "Weapon1/Count"));
        Assert.False(me._livePropsManager.CheckPorpIsExists("0003"));
    }

    [Fact]
    public void SwordSwingHitsOneTargetAndTheFistPunchesTwice()
    {
        Fight("WeasSA_Wep_Katana");
        string hit = $"RPC RPCBeHit(view {BobId}) ";
        // Bob one unit ahead with the joystick aiming forward: one katana swing sends one 0.15
        // hit.
        Do(Place(At + Vector3.forward), "click " + W + "Weapon1", "joy AttackJoystick2 0 1", "joy AttackJoystick2 release", "wait 1");
        Assert.Equal(1, Sent(hit + "[0.15, 1, \"alice\"]"));
        // Bob at (1, 0, 1.73) is 2 units away and 30 degrees off the aim; the count rising to 2
        // shows that spot is still inside the swing.
        Do(Place(At + new Vector3(1, 0, 1.73f)), "joy AttackJoystick2 0 1", "joy AttackJoystick2 release", "wait 1");
        Assert.Equal(2, Sent(hit + "[0.15, 1, \"alice\"]"));
        // Clicking Weapon1 again leaves the katana for the fist; bob 1.6 ahead takes two 0.05 hits
        // from one aim within 1.2 seconds.
        Do(Place(At + Vector3.forward * 1.6f), "click " + W + "Weapon1", "joy AttackJoystick2 0 1", "joy AttackJoystick2 release", "wait 1.2");
        Assert.Equal(2, Sent(hit + "[0.05, 1, \"alice\"]"));
    }

    [Fact]
    public void GrenadeReadiesOnTouchFliesOnReleaseAndExplodesOnItsFuse()
    {
        Fight("PropsGrenade");
        // The grenade, the only tool picked up, sits in the first tool slot; touching the joystick
        // readies it and shows the throw guide under the player.
        Do("click " + T + "Food", "wait 0.3", "joy AttackJoystick2 0 1");
        var grenade = me.GetComponentInChildren<LiveWeaponThrows>();
        Assert.True(Active($"#{me.photonView.viewID}/Throw"));
        // Releasing after a second throws it: the guide hides and the grenade leaves the player's
        // hierarchy.
        Do("wait 1", "joy AttackJoystick2 release");
        Assert.False(Active($"#{me.photonView.viewID}/Throw"));
        Assert.Null(grenade.transform.parent);
        // Bob is placed near where the grenade lands so the blast can push him.
        Do(Place(At + new Vector3(2, 0, 13)));
        Until(() => !grenade.gameObject.activeSelf);
        // The fuse leaves one fire effect at the grenade's last position, more than 8 units out,
        // plus one knock-back RPC to bob and the grenade's network destroy.
        var fire = UnityEngine.Object.FindObjectsOfType<LiveThrowsFx>().Single();
        Assert.Equal("Net_FX/FX_Fire", fire.name);
        Assert.Equal(grenade.transform.position, fire.transform.position);
        Assert.True(Vector3.Distance(grenade.transform.position, At) > 8);
        Assert.Equal(1, Sent($"RPC RPCBeHitMove(view {BobId})"));
        Assert.Equal(1, Sent("Destroy view " + grenade.photonView.viewID));
    }

    [Fact]
    public void WoodBuildingTakesDoubleDamageShakesAndBreaks()
    {
        // Both pickups are taken, so the wood is the first tool and the rifle sits in Weapon1.
        Fight("PropsWood", "WeasAssaultRifle01");
        // The wait lets the placement finish before the building is looked up.
        Do("click " + T + "Food", "wait 2.2");
        var wood = UnityEngine.Object.FindObjectOfType<LivePlayerBuilding>();
        var stand = wood.transform.position;
        Do("move 0 -1 1", "move 0 1 0.05", "click " + W + "Weapon1", "click Canvas/Setting/SettingBtn", LeftBtn, "button AttackBtnLeft down", "button AttackBtnLeft up");
        // One shot at the building deals twice the gun's 0.08: health 1 − 0.16 = 0.84, and the hit
        // shakes it off its spot.
        Assert.Equal(1 - 0.08f * 2, wood.Health, 4);
        Assert.NotEqual(stand, wood.transform.position);
        // Continued fire breaks it, and the wood effect appears about 1.5 units above where it
        // stood.
        Do("button AttackBtnLeft down", "wait 1.2", "button AttackBtnLeft up");
        Assert.False(wood.gameObject.activeSelf);
        var fx = UnityEngine.Object.FindObjectsOfType<LiveThrowsFx>().Single();
        Assert.Equal("Net_FX/FX_Wood", fx.name);
        Assert.InRange(Vector3.Distance(stand + Vector3.up * 1.5f, fx.transform.position), 0, 0.6f);
    }

    [Fact]
    public void PeerHitsAndFallsLowerHealthUntilDeathSettlesTheMatch()
    {
        Fight("PropsWeapons");
        // Command prefix through which bob calls RPCBeHit on the local view, followed by damage,
        // weapon level and attacker name.
        string hit = $"peer rpc bob {me.photonView.viewID} RPCBeHit ";
        Do(hit + "f:0.3 i:2 s:bob");
        // A level-2 hit of 0.3 is scaled by 1.1: 100 − 0.3 × 1.1 × 100 = 67.
        Assert.Equal(100 - 0.3f * 1.1f * 100, me.Health, 3);
        // A drop from 8 stays below the 9-unit threshold and costs nothing.
        Assert.True(Fall(8) < 9);
        Assert.Equal(67, me.Health, 3);
        // From 12 the logged fall exceeds 9 and only the excess costs 15 health per unit, so a
        // 10-unit fall takes 15.
        float h = me.Health, fall = Fall(12);
        Assert.True(fall > 9);
        Assert.Equal(h - (fall - 9) * 0.15f * 100, me.Health, 2);
        var spot = At;
        // A 0.9 hit kills; the settlement shows place 2, no kills and 40 gold, and the store
        // records one play.
        Do(hit + "f:0.9 i:1 s:bob", "wait 0.5");
        Assert.True(me.isDeath);
        Assert.Equal(new[] { "再接再厉！勇夺最佳！", "alice", "排名：2", "淘汰：0", "奖励     ：40" }, Texts(Over, "Title", "PlayerName", "Ranking", "KillCount", "Gold"));
        Assert.Equal(new[] { 40, 0, 0, 1 }, Result(Backend()));
        // Death drops an ammo box near the spot and a wood case exactly on it, and the kill goes
        // to view 1 with killer then victim.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<LivePickupItem>(), p => p.propId == "0003" && Vector3.Distance(p.transform.position, spot) < 4);
        Assert.Equal(1, Sent("RPC SetKillMessageRPC(view 1) [\"bob\", \"alice\"]"));
        Assert.Equal(spot, UnityEngine.Object.FindObjectsOfType<PhotonView>().Single(v => v.name == "Net_Other/WoodCase").transform.position);
        // The feed updates some frames later, so it is polled until non-empty.
        Until(() => Text(Feed) != "");
        Assert.Equal("bob击败了alice\n", Text(Feed));
    }

    // Lifts the local player to height y, lets it land and returns the fall height the game logged.
    float Fall(float y)
    {
        // Only the height changes; the 2-second wait lets the landing write its console line.
        me.transform.position = new Vector3(At.x, y, At.z);
        Do("wait 2");
        // The height follows a two-character prefix; Last throws if no landing was logged.
        return float.Parse(Engine.Console.Last(l => l.StartsWith("落地")).Substring(2));
    }

    [Fact]
    public void LastOneAliveWinsWithGoldForKillsAndPlace()
    {
        Fight();
        // Two kills are reported, one by alice; then a state update for bob's player, the same one
        // that drops the living count to 1 in the HUD fact, leaves alice alone.
        Do("peer rpc bob 1 SetKillMessageRPC s:alice s:carol", "peer rpc bob 1 SetKillMessageRPC s:bob s:dave", $"peer state bob {BobId} f:0 f:100 i:0 b:true b:true", "wait 0.5");
        // First place with one kill pays 70; with the rule fact's figures these fit 10 gold per
        // kill plus a place bonus of 60, 40, 20, then 10.
        Assert.Equal(new[] { "恭喜恭喜！全场最佳！", "alice", "排名：1", "淘汰：1", "奖励     ：70" }, Texts(Over, "Title", "PlayerName", "Ranking", "KillCount", "Gold"));
        Assert.Equal(new[] { 70, 1, 1, 1 }, Result(Backend()));
    }

    [Fact]
    public void MasterCircleShowsTheWhiteCircleThenSpreadsTheRed()
    {
        Fight();
        var pc = PoisonCircleControl.Instance;
        // After 35 seconds the master shows the white circle and broadcasts the message to view 2
        // through SetPoisonMessage.
        Do("wait 35");
        Assert.Equal("白圈已刷新，红圈还有30秒开始扩散。", Text(Msg));
        Assert.Equal(1, Sent("RPC SetPoisonMessage(view 2) [\"白圈已刷新，红圈还有30秒开始扩散。\"]"));
        Assert.True(pc.maxCircle.gameObject.activeSelf && pc.minCircle.gameObject.activeSelf);
        // Outer radius 450 centred at (10, 0, 10) and inner 300; the inner centre must lie inside
        // the map polygon and within 450 − 300 − 20 = 130 of the outer centre.
        Assert.Equal(new[] { 450f, 300f }, new[] { pc.maxCircle.radius, pc.minCircle.radius });
        Assert.Equal(new Vector3(10, 0, 10), pc.maxCircle.transform.position);
        InsidePolygonWithin(pc, 450 - 300 - 20);
        // Cutting the wait starts the red circle's spread; two seconds later the outer radius is
        // 10 to 20 below 450.
        pc.waitTime = 0.1f;
        Do("wait 2");
        Assert.Equal("红圈开始扩散，请尽快进入白圈内。", Text(Msg));
        Assert.InRange(pc.maxCircle.radius, 430, 440);
    }

    static void InsidePolygonWithin(PoisonCircleControl pc, float reach)
    {
        // Works on the x–z plane: the inner centre must lie in the polygon of p_array points and
        // no farther than reach from the outer centre.
        var c = pc.minCircle.transform.position;
        Assert.True(pc.IsPointInPolygon(new Vector2(c.x, c.z), pc.p_array.Select(p => new Vector2(p.position.x, p.position.z)).ToArray()));
        Assert.InRange(Vector2.Distance(new Vector2(c.x, c.z), new Vector2(pc.maxCircle.transform.position.x, pc.maxCircle.transform.position.z)), 0, reach);
    }

    [Fact]
    public void NonMasterTakesTheCircleFromTheStreamAndPoisonDrainsOutsideIt()
    {
        // State command for view 2 whose first float and first vector are filled per call as outer
        // radius and centre; the inner radius stays 3.
        const string B = "Canvas/LauncherView/Btns/", Circle = "peer state bob 2 f:{0} f:3 v:{1} v:100,1,100 i:0 b:false f:20 f:0 f:0 b:false b:true f:450 v:0,0,0";
        Register();
        PhotonCloud.Ping = 120; // too slow a link to take the master role from bob, who answers no probe
        // Bob owns the room and loads the scene first, so the local player joins as a non-master.
        Do("peer add bob", "peer room bob", "click " + B + "MatchingBtn", "peer load bob GameSceneBig", "wait 3", "peer spawn bob", "peer rpc bob 1 ChangePlayerCountRPC i:1");
        me = LivePlayerManager.LocalPlayerInstance.GetComponent<LivePlayerManager>();
        var pc = PoisonCircleControl.Instance;
        Assert.False(PhotonNetwork.isMasterClient);
        // A 5-unit circle at (100, 0, 100) leaves the player outside: strength drops at once while
        // health holds, and only after strength runs out within a second does health fall.
        Do(string.Format(Circle, 5, "100,0,100"), "wait 0.2");
        Assert.Equal(new[] { 5f, 3f }, new[] { pc.maxCircle.radius, pc.minCircle.radius });
        Assert.Equal(new Vector3(100, 0, 100), pc.maxCircle.transform.position);
        Assert.True(pc.maxCircle.gameObject.activeSelf);
        Assert.InRange(me.Strength, 50, 90);
        Assert.Equal(100, me.Health);
        Assert.True(Active("Main Camera/Blood"));
        Do("wait 1");
        Assert.True(me.Strength <= 0 && me.Health < 100);
        // A 450 circle at the origin covers the player again, so the blood overlay hides and
        // health stops changing.
        Do(string.Format(Circle, 450, "0,0,0"));
        float h = me.Health;
        Do("wait 0.5");
        Assert.False(Active("Main Camera/Blood"));
        Assert.Equal(h, me.Health);
    }

    [Fact]
    public void HudFollowsTheCountsAndTheKillFeedKeepsTheNewestFour()
    {
        Fight();
        // Zero kills and two alive, bob included.
        Assert.Equal(" 淘汰：0 -- 正常：2", Text("Canvas/SceneUI/KillLive"));
        Do("peer rpc bob 1 SetKillMessageRPC s:alice s:p0");
        Until(() => Text(Feed) != "");
        Assert.Equal("alice击败了p0\n", Text(Feed));
        // Five more kills make six; the feed keeps the newest four, dropping p0 and p1, and after
        // about 4 seconds the oldest of those, p2, expires.
        for (int i = 1; i <= 5; i++) Do("peer rpc bob 1 SetKillMessageRPC s:alice s:p" + i);
        Assert.Equal(" 淘汰：6 -- 正常：2", Text("Canvas/SceneUI/KillLive"));
        Until(() => Text(Feed) != "alice击败了p0\n");
        Assert.Equal("alice击败了p2\nalice击败了p3\nalice击败了p4\nalice击败了p5\n", Text(Feed));
        Do("wait 4.1");
        Assert.Equal("alice击败了p3\nalice击败了p4\nalice击败了p5\n", Text(Feed));
        // This state update takes bob out of the living count.
        Do($"peer state bob {BobId} f:0 f:100 i:0 b:true b:true");
        Assert.Equal(" 淘汰：6 -- 正常：1", Text("Canvas/SceneUI/KillLive"));
    }

    // ---- rules ----

    [Fact]
    public void SettlementGoldIsTheMinimumPerKillPlusThePlaceBonus()
    {
        Do("wait 2");
        // Two kills at places 1, 2, 3, 4 and 20 give 80, 60, 40, 30 and 30 gold.
        Assert.Equal(new[] { 80, 60, 40, 30, 30 }, new[] { 1, 2, 3, 4, 20 }.Select(place => new LiveLiveMode().CalcResult(2, place)));
    }

    [Fact]
    public void DamageScalesWithWeaponLevelAndBodyArmour()
    {
        // Level-2 body armour gives defence 0.2, so each hit is scaled by 0.8 on top of the level
        // factor.
        Fight("Def_Pickup_Body_2");
        Assert.Equal(0.2f, me._livePropsManager.bodyDef.defValue, 4);
        float h = 100;
        foreach (var (level, factor) in new[] { (1, 1f), (2, 1.1f), (3, 1.18f), (4, 0f) })
        {
            Do($"peer rpc bob {me.photonView.viewID} RPCBeHit f:0.1 i:{level} s:bob");
            // Running expected health; for example level 2 takes 0.1 × 1.1 × 100 × 0.8 = 8.8, and
            // level 4 deals nothing.
            h -= 0.1f * factor * 100 * 0.8f;
            Assert.Equal(h, me.Health, 3);
        }
    }

    [Fact]
    public void GrenadeDamageFallsOffInsideItsRangeAndSmokeHurtsNobody()
    {
        Fight("PropsGrenade", "PropsSmokeGrenade");
        // The readied grenade is held without release, so its fuse runs out in hand.
        Do("click " + T + "Food", "wait 0.3", "joy AttackJoystick2 0 1", "wait 1");
        var g = me.GetComponentInChildren<LiveWeaponThrows>();
        // Bob stands 6.3 from the grenade, beyond its 6-unit range, so he is neither hurt nor
        // pushed.
        Do(Place(g.transform.position + Vector3.right * 6.3f));
        Until(() => !g.gameObject.activeSelf);
        // Damage is 0.8 × 100 scaled from full at the centre to zero at 6 units; at 1 unit it is
        // 80 × 5/6 ≈ 66.7.
        Assert.Equal(100 - 0.8f * (6 - Vector3.Distance(At, g.transform.position)) / 6 * 100, me.Health, 3);
        Assert.Equal(0, Sent("RPCBeHitMove"));
        float h = me.Health;
        // The smoke grenade is the second tool; its burst spawns the smoke effect, leaves health
        // unchanged and pushes nobody.
        Do("joy AttackJoystick2 release", "wait 1", Place(At + Vector3.forward * 2), "click " + T + "Medicine", "wait 0.3");
        var smoke = me.GetComponentInChildren<LiveWeaponThrows>();
        Do("joy AttackJoystick2 0 1");
        Until(() => !smoke.gameObject.activeSelf);
        Assert.Equal("Net_FX/FX_Smoke", UnityEngine.Object.FindObjectsOfType<LiveThrowsFx>().Single().name);
        Assert.Equal(h, me.Health);
        Assert.Equal(0, Sent("RPCBeHitMove"));
    }

    [Fact]
    public void WinIsSettledOnceWhenThePeerLeaves()
    {
        Fight();
        // Bob leaving settles a win at once; the 20-second wait shows nothing is settled again:
        // one win and one play, 60 gold with no kills.
        Do("peer leave bob", "wait 0.5");
        Assert.Equal("恭喜恭喜！全场最佳！", Text(Over + "Title"));
        Do("wait 20");
        Assert.Equal(new[] { 60, 0, 1, 1 }, Result(Backend()));
    }

    [Fact]
    public void CircleAdvancesStageByStageAndHoldsAtTheLast()
    {
        Fight();
        var pc = PoisonCircleControl.Instance;
        Do("wait 35");
        // Zero wait and a 19.9 move time finish the first stage within the next frames: index 1,
        // radii 300 and 200.
        pc.waitTime = 0;
        pc.moveTime = 19.9f;
        Do("wait 0.3");
        Assert.Equal(1, pc.index);
        Assert.StartsWith("红圈还有23.1", Text(Msg));
        Assert.Equal(200, pc.minCircle.radius);
        Assert.Equal(300, pc.maxCircle.radius, 1);
        InsidePolygonWithin(pc, 300 - 200 + 1);
        // Forcing the last stage and finishing it must keep the index there, make the circles
        // equal and concentric and send exactly one more poison message.
        pc.index = pc.circleR.Length - 1;
        pc.waitTime = 0;
        pc.moveTime = 30;
        int messages = Sent("SetPoisonMessage");
        Do("wait 1");
        Assert.Equal(pc.circleR.Length - 1, pc.index);
        Assert.Equal(pc.minCircle.radius, pc.maxCircle.radius);
        Assert.Equal(pc.minCircle.transform.position.x, pc.maxCircle.transform.position.x, 3);
        Assert.Equal(messages + 1, Sent("SetPoisonMessage"));
    }
}
