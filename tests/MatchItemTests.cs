/*
 * Exercises the local player inside a match: its creation, house filling, picking up, using,
 * dropping and switching items, bag limits, pooling and buffered RPCs for a late joiner. Give
 * spawns a prop's pickup beside the player, walks onto it and flips the side for the next call,
 * keeping the pickup's view id in given. Sent joins a peer's received lines into one string so a
 * fact can search for an exact RPC or a run of them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MatchItemTests : HostTest
{
    /// <summary>
    /// Q is the tool slot list, P the start of a bag slot path finished with its index and ")", and
    /// W the weapon slot prefix finished with its number.
    /// </summary>
    const string Q = "Canvas/Tool/ListTool/", P = "Canvas/Packge/PropItem (", W = "Canvas/Weapons/ListTool/Weapon";
    LivePlayerManager me;
    /// <summary>
    /// side is the x direction of the next Give; given is the view id of the last pickup spawned.
    /// </summary>
    int side = 1, given;

    LivePropsManager Props => me.GetComponent<LivePropsManager>();

    LiveWeaponBase Weapon(string id) => me.GetComponentsInChildren<LiveWeaponBase>(true).Single(w => w.weaponId == id);

    // Spawns the pickup of a prop id (as master, a scene object) 2 units beside the player and walks onto it.
    GameObject Give(string id)
    {
        var at = me.transform.position + new Vector3(2 * side, 0.5f, 0);
        var go = PhotonNetwork.InstantiateSceneObject(LivePropValue.GetInstance().GetPropperties(id).PickUpPath, at, Quaternion.Euler(0, 0, 90), 0, null);
        given = go.GetComponent<PhotonView>().viewID;
        Do("move " + side + " 0 0.6");
        // The next pickup goes to the other side of the player.
        side = -side;
        return go;
    }

    void Enter() => me = EnterMatch();

    static float Fill(string path) => Find(path).GetComponent<Image>().fillAmount;

    static string Sprite(string path) => Find(path).GetComponent<Image>().sprite.name;

    /// <summary>
    /// The view radius, taken as the farthest vision-mesh vertex on the x–z plane: 8 with the fist,
    /// 12.5 for a level-2 SMG, 20 for the rifle.
    /// </summary>
    float ViewRadius() => me.GetComponent<FieldOfViewLive>().viewMeshFilter.mesh.vertices.Max(v => new Vector2(v.x, v.z).magnitude);

    static string Sent(string name = "bob") => string.Join("\n", Program.GetPeer(name).Received);

    [Fact]
    public void MatchStartCreatesTheLocalPlayer()
    {
        Enter();
        var gm = LiveGameManager.Instance;
        Assert.Equal("GameSceneBig", SceneManager.GetActiveScene().name);
        Assert.IsType<LiveLiveMode>(gm._GameMode);
        Assert.Same(me.gameObject, LivePlayerManager.LocalPlayerInstance);
        Assert.Equal(GameScenes.Player, me.name);
        Assert.True(me.photonView.isMine);
        Assert.Contains(gm.createPlayerParent.Cast<Transform>(), p => Mathf.Abs(p.position.x - me.transform.position.x) < 0.01f && Mathf.Abs(p.position.z - me.transform.position.z) < 0.01f);
        Assert.Equal("alice", Text("Canvas/PlayerUI(Clone)/PlayerName"));
        Assert.Equal("1000", me.GetCurrWeapon().weaponId);
        Assert.Equal(8, ViewRadius(), 2);
        Assert.Equal(1, gm.playerLiveCount);
        Assert.Contains("RPC ChangePlayerCountRPC(view 1) [1]", Sent());
        Assert.Same(me.gameObject, gm.miniMap.m_Target);
        Assert.Equal(PhotonNetwork.room.Name, LiveStaticValue.GetRoomName());
        // Entering a match counts one play in the store.
        var row = Store()["Player"].AsArray().Single(r => (string)r["playerName"] == "alice");
        Assert.Equal(1, (int)row["playCount"]);
    }

    [Fact]
    public void UnconnectedGoesBackToLauncher()
    {
        // Unconnected, loading the game scene loads Launcher right after; the hook records both in
        // order.
        var loaded = new List<string>();
        Engine.SceneLoaded += loaded.Add;
        SceneManager.LoadScene("GameSceneBig");
        Do("wait 0.2");
        Engine.SceneLoaded -= loaded.Add;
        Assert.Equal(new[] { "GameSceneBig", "Launcher" }, loaded);
    }

    [Fact]
    public void MasterFillsOneHouseEveryHalfSecond()
    {
        Enter();
        var gm = LiveGameManager.Instance;
        // Only food drops, with certainty, so each prop point of a newly filled house must give
        // one food pickup.
        foreach (var row in ServiceDataManager.propsServerDataList)
        {
            row.dropChance = row.propName == "Net_Pickup/PropsFood" ? 1 : 0;
        }
        int from = gm.createIndex, before = Food().Length;
        var times = new List<float>();
        // Polls for up to 10 seconds, noting the time whenever createIndex advances, until it
        // reaches 4.
        for (int i = gm.createIndex, n = 0; i < 4 && n < 100; n++, Do("wait 0.1"))
        {
            if (gm.createIndex > i)
            {
                i = gm.createIndex;
                times.Add(Time.time);
            }
        }
        // Consecutive fills are 0.45 to 0.65 seconds apart.
        Assert.All(times.Zip(times.Skip(1), (a, b) => b - a), d => Assert.InRange(d, 0.45f, 0.65f));
        // Houses filled during the loop are taken from the starting createIndex on, in sibling
        // order.
        var houses = Object.FindObjectsOfType<LiveHouse>().OrderBy(h => h.transform.GetSiblingIndex()).Skip(from).ToList();
        var food = Food().Skip(before).ToList();
        Assert.Equal(houses.Sum(h => h.createPropPoints.Length), food.Count);
        Assert.All(houses.SelectMany(h => h.createPropPoints), p => Assert.Single(food, f => Mathf.Abs(f.transform.position.x - p.position.x) <= 1 && Mathf.Abs(f.transform.position.z - p.position.z) <= 1));
        Assert.All(food, f => Assert.True(f.photonView.isSceneView));
        // Bob got an Instantiate line for every food pickup, counting those from before the loop.
        Assert.Equal(food.Count + before, Program.GetPeer("bob").Received.Count(l => l.StartsWith("Instantiate Net_Pickup/PropsFood")));
    }

    static LivePickupItem[] Food() => Object.FindObjectsOfType<LivePickupItem>().Where(p => p.propId == "0002").OrderBy(p => p.photonView.viewID).ToArray();

    [Fact]
    public void WalkingOntoPickupsAddsThem()
    {
        Enter();
        Give("0001");
        int med = given;
        Give("0001");
        // Two medkits stack to 2 in the first tool slot and the first bag slot.
        Assert.Equal(new[] { "急救箱", "2", "急救箱", "2" }, new[] { Text(Q + "Food/Name"), Text(Q + "Food/Count"), Text(P + "0)/Name"), Text(P + "0)/Count") });
        Assert.Null(PhotonView.Find(med));
        // The picked-up medkit is hidden, then destroyed on the network.
        Assert.Contains($"RPC PunSetActive(view {med}) [false]\nDestroy view {med}", Sent());
        Give("1005");
        var gun = Weapon("1005");
        // The SMG waits inactive in the left hand and is announced to others with the Gun slot
        // name.
        Assert.Same(Props.leftHandPosi, gun.transform.parent);
        Assert.False(gun.gameObject.activeSelf);
        Assert.Equal(new[] { "SMG", "SMG" }, new[] { Text(W + "1/Name"), Text(P + "6)/Name") });
        Assert.Contains($"RPC SetWeaponParent(view {me.photonView.viewID}) [{gun.photonView.viewID}, Gun]", Sent());
        Do("click " + W + "1");
        // A second SMG while the first is equipped raises it to level 2 instead of adding a copy,
        // widening the view to 12.5.
        Give("1005");
        Assert.Equal(2, gun.weaponLevel);
        Assert.Equal(12.5f, ViewRadius(), 1);
        Give("2016");
        Assert.Same(Props.headPosi, Props.headDef.transform.parent);
        Assert.Equal("头盔2", Text(P + "8)/Name"));
        Assert.Equal(5, Engine.AudioLog.Count(a => a.EndsWith(":Pickup")));
    }

    [Fact]
    public void UsingMedicineFillsTheBarThenHealth()
    {
        Enter();
        Give("0001");
        // Bob's 0.5 hit at level 1 halves health.
        Do($"peer rpc bob {me.photonView.viewID} RPCBeHit f:0.5 i:1 s:bob");
        Assert.Equal(50, me.Health, 1);
        // Using the medkit fills the use bar over about 2 seconds and heals only at the end, then
        // clears the slot.
        Do("click " + Q + "Food", "wait 1");
        Assert.True(Active("Canvas/UseImageObj"));
        Assert.InRange(Fill("Canvas/UseImageObj/UseImage"), 0.45f, 0.6f);
        Assert.Equal(50, me.Health, 1);
        Do("wait 1");
        Assert.False(Active("Canvas/UseImageObj"));
        Assert.Equal(100, me.Health);
        Assert.Equal("", Find(Q + "Food").GetComponent<LivePropIconView>().propId);
        Assert.Equal(new[] { "kong", "kong" }, new[] { Sprite(Q + "Food/Icon"), Sprite(P + "0)/Icon") });
    }

    [Fact]
    public void ItemEffectsAndRefusals()
    {
        Enter();
        Give("1005");
        // Holding fire 4.5 seconds empties the 40-round SMG.
        Do("click " + W + "1", "joy AttackJoystick2 0 1", "wait 4.5", "joy AttackJoystick2 release");
        Assert.Equal("0/40", Text(W + "1/Count"));
        Assert.Equal("弹药箱 数量不足！请先寻找 弹药箱", Text(Msg));
        Give("0003");
        Give("0003");
        Do("click " + Q + "Food", "wait 1.1");
        Assert.Equal("40/40", Text(W + "1/Count"));
        // Clicking the equipped slot again switches to the fist, which refuses the ammo box and
        // starts no use bar.
        Do("click " + W + "1", "click " + Q + "Food");
        Assert.Equal("近战武器可不能上子弹哦！", Text(Msg));
        Assert.False(Active("Canvas/UseImageObj"));
        Give("0001");
        // Moving during use gives the stand-still message and keeps the medkit.
        Do("click " + Q + "Medicine", "move 1 0 0.3");
        Assert.Equal("本道具需要保持站立状态使用。", Text(Msg));
        Assert.Equal("1", Text(Q + "Medicine/Count"));
        Give("0004");
        Give("0005");
        // The line and defence items run about 24 and 14 seconds, with both buff bars full.
        Do("click " + Q + "Weapons", "wait 1.1", "click " + Q + "Weapons1", "wait 1.1");
        Assert.True(Active(GameScenes.Player + "/FX_Line"));
        Assert.InRange(me.GetLineTime(), 23, 25);
        Assert.InRange(me.GetDefTime(), 13.9f, 15);
        Assert.Equal(new[] { 1f, 1f }, new[] { Fill("Canvas/LightBuff"), Fill("Canvas/DefBuff") });
        Do($"peer rpc bob {me.photonView.viewID} RPCBeHit f:0.2 i:1 s:bob");
        Assert.Equal(90, me.Health, 1); // the defence halves the hit
        // Two grenades stack; using one puts it in the right hand as the current weapon, and using
        // again while it is held is refused.
        Give("0007");
        Give("0007");
        Do("click " + Q + "Weapons", "wait 0.2");
        Assert.Equal("0007", me.GetCurrWeapon().weaponId);
        Assert.Same(Props.rightHandPosi, me.GetCurrWeapon().transform.parent);
        Do("click " + Q + "Weapons", "wait 0.2");
        Assert.Equal("当前手里正拿着投掷武器。", Text(Msg));
        Assert.Equal("1", Text(Q + "Weapons/Count"));
        Give("0009");
        // This prop builds a structure at the player's position after about 2 seconds.
        Do("click " + Q + "Weapons1", "wait 2.1");
        Assert.Single(Object.FindObjectsOfType<LivePlayerBuilding>(), b => Vector3.Distance(b.transform.position, me.transform.position) < 0.01f);
    }

    [Fact]
    public void DropSpawnsThePickupInFront()
    {
        Enter();
        Give("0001");
        Give("0001");
        // Dropping one of two medkits spawns a pickup 1.5 to 3 units straight ahead and leaves
        // one.
        Do("click Canvas/PackgeBtn", "toggle " + P + "0)", "click Canvas/Packge/Drop");
        var drop = Assert.Single(Meds());
        var d = drop.transform.position - me.transform.position;
        Assert.InRange(d.magnitude, 1.5f, 3);
        Assert.InRange(Vector3.Dot(d.normalized, me.transform.forward), 0.999f, 1.001f);
        Assert.Equal(new[] { "1", "1" }, new[] { Text(P + "0)/Count"), Text(Q + "Food/Count") });
        // Dragging the slot onto the drop area drops the last one, clears the slot and hides the
        // area; Drop with nothing selected asks for a selection.
        Do("drag " + P + "0) Canvas/Drop");
        Assert.Equal(2, Meds().Length);
        Assert.Equal("", Find(P + "0)").GetComponent<LivePropIconView>().propId);
        Assert.False(Active("Canvas/Drop"));
        Do("click Canvas/Packge/Drop");
        Assert.Equal("请先选中物品！", Text(Msg));
    }

    static LivePickupItem[] Meds() => Object.FindObjectsOfType<LivePickupItem>().Where(p => p.propId == "0001").ToArray();

    [Fact]
    public void DroppingWeaponsArmourAndWhileUsing()
    {
        Enter();
        Give("1003");
        Give("1003");
        // One shot backwards leaves the level-2 rifle at 4/5.
        Do("click " + W + "1", "joy AttackJoystick2 0 -1", "wait 0.1", "joy AttackJoystick2 release");
        Assert.Equal("4/5", Text(W + "1/Count"));
        // Dropping the rifle from bag slot 6 brings back the fist.
        Do("click Canvas/PackgeBtn", "toggle " + P + "6)", "click Canvas/Packge/Drop");
        Assert.Equal(2, Object.FindObjectsOfType<LivePickupItem>().Count(p => p.propId == "1003"));
        Assert.Equal("1000", me.GetCurrWeapon().weaponId);
        float z = me.transform.position.z;
        Do("move 0 1 1"); // the fist's speed again, not the rifle's 0.85
        // The move covers 4 units along z.
        Assert.Equal(4, me.transform.position.z - z, 1);
        Assert.Equal(new[] { "", "" }, new[] { Find(W + "1").GetComponent<LivePropIconView>().propId, Find(P + "6)").GetComponent<LivePropIconView>().propId });
        Give("1003"); // the pooled rifle comes back at level 1 with the bullets it was dropped with
        Assert.Equal(("4/5", 1), (Text(W + "1/Count"), Weapon("1003").weaponLevel));
        Give("2010");
        // Dropping the body armour from bag slot 9 clears bodyDef and spawns its pickup.
        Do("toggle " + P + "9)", "click Canvas/Packge/Drop");
        Assert.Null(Props.bodyDef);
        Assert.Single(Object.FindObjectsOfType<LivePickupItem>(), p => p.propId == "2010");
        Assert.Equal("", Text(P + "9)/Name"));
        Give("0001");
        // An item in use cannot be dropped, so no medkit appears.
        Do("click " + Q + "Food", "drag " + P + "0) Canvas/Drop");
        Assert.Equal("使用物品时不能丢弃物品", Text(Msg));
        Assert.Empty(Meds());
    }

    [Fact]
    public void WeaponSlotsSwitchTheCurrentWeapon()
    {
        Enter();
        Give("1003");
        Give("1011");
        var rifle = Weapon("1003");
        var katana = Weapon("1011");
        // Equipping the rifle sets its icon, a 20-unit view, the camera follow offset and 5/5
        // ammo.
        Do("click " + W + "1", "wait 3");
        Assert.Same(rifle, me.GetCurrWeapon());
        Assert.True(rifle.gameObject.activeSelf);
        Assert.Contains($"RPC SetWeaponActiveRPC(view {rifle.photonView.viewID}) [true]", Sent());
        Assert.Equal("gun3", Sprite("Canvas/ChooseWeapon"));
        Assert.Equal(20, ViewRadius(), 1);
        Assert.Equal(new Vector3(0, 26, -7), ETCInput.GetControlJoystick("MoveJoystick").followOffset);
        Assert.Equal("5/5", Text(W + "1/Count"));
        // Using the katana from bag slot 7 swaps it in; clicking its weapon slot then returns the
        // fist.
        Do("click Canvas/PackgeBtn", "toggle " + P + "7)", "click Canvas/Packge/Use");
        Assert.Same(katana, me.GetCurrWeapon());
        Assert.False(rifle.gameObject.activeSelf);
        Assert.Equal("dao1", Sprite("Canvas/ChooseWeapon"));
        Do("click " + W + "2");
        Assert.Equal("1000", me.GetCurrWeapon().weaponId);
        Assert.False(katana.gameObject.activeSelf);
        Assert.Equal("quan", Sprite("Canvas/ChooseWeapon"));
    }

    [Fact]
    public void BagLimitsStackingAndFreedSlots()
    {
        Enter();
        // Six kinds of tools fill the six tool slots in pickup order.
        foreach (var id in new[] { "0001", "0002", "0003", "0004", "0005", "0006" })
        {
            Give(id);
        }
        Assert.Equal(new[] { "急救箱", "食物", "弹药箱", "瞄准线", "防御道具", "假人" }, new[] { "Food", "Medicine", "Weapons", "Weapons1", "Weapons2", "Weapons3" }.Select(n => Text(Q + n + "/Name")));
        // A seventh kind is refused, so its pickup stays active, while another 0002 still stacks.
        Assert.True(Give("0007").activeSelf);
        Give("0002");
        Assert.Equal("2", Text(Q + "Medicine/Count"));
        // Using the line frees its slot, so a grenade now fits there and in bag slot 3.
        Do("click " + Q + "Weapons1", "wait 1.1");
        Assert.Equal("", Text(Q + "Weapons1/Name"));
        Give("0007");
        Assert.Equal(new[] { "手榴弹", "手榴弹" }, new[] { Text(Q + "Weapons1/Name"), Text(P + "3)/Name") });
        Give("1005");
        Give("1011");
        // Two weapon slots hold the SMG and katana, so the rifle is refused.
        Assert.True(Give("1003").activeSelf);
        Give("1005");
        Give("1005");
        Give("1005");
        // Three more SMGs leave it at level 3, so the level stops at 3.
        Assert.Equal(3, Weapon("1005").weaponLevel);
        Give("2015");
        // A second helmet is refused while one is worn.
        Assert.True(Give("2016").activeSelf);
        Assert.Equal("2015", Props.headDef.defId);
    }

    [Fact]
    public void PoolReusesObjectsByName()
    {
        Enter();
        var pickup = Give("0001");
        Assert.Equal("Net_Pickup/PropsMedicine", pickup.name);
        Do("click Canvas/PackgeBtn", "toggle " + P + "0)", "click Canvas/Packge/Drop");
        Assert.True(pickup.activeSelf);
        // The dropped medkit is the same object that was picked up, reused from the pool under its
        // name.
        Assert.Same(pickup, Assert.Single(Meds()).gameObject);
        Assert.InRange(Vector3.Distance(pickup.transform.position, me.transform.position), 1.5f, 3);
    }

    [Fact]
    public void LateJoinerGetsBufferedEquipment()
    {
        Enter();
        Give("0001");
        int med = given;
        Give("1005");
        Give("2016");
        PhotonNetwork.room.IsOpen = true; // the match closed the room; opened again for a late joiner
        // Equipment RPCs are buffered, so carol gets the SMG and helmet parenting and the player
        // count, but nothing about the consumed medkit's view.
        Do("peer add carol", "peer join carol");
        string got = Sent("carol"), pv = "RPC SetWeaponParent(view " + me.photonView.viewID + ") [";
        Assert.Contains(pv + Weapon("1005").photonView.viewID + ", Gun]", got);
        Assert.Contains(pv + Props.headDef.photonView.viewID + ", DefHead]", got);
        Assert.Contains("RPC ChangePlayerCountRPC(view 1) [1]", got);
        Assert.DoesNotContain("(view " + med + ")", got);
    }
}
