// The scenes and Resources prefabs that Unity would load from the game's assets, built a line an object:
// only what the scripts look up (paths, names, tags, layers, inspector fields, inspector-bound UI events).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using cn.bmob.api;

/// <summary>
/// Builds in code every scene and Resources prefab the scripts load or search for. Register names
/// the layers, maps scene names to the builder methods below (LauncherFast shares Launcher's), and
/// builds all the prefabs at once, taking prop paths and types from LivePropValue and weapon
/// numbers from the Weapons table. The builders share a small set of helpers: Go and UI make
/// objects under a parent, Prefab makes a resource and registers it under its path, Add attaches
/// and configures a component, and View attaches a PhotonView. Find resolves the command paths that
/// Program passes to it.
/// </summary>
public static class GameScenes
{
    /// <summary>
    /// Resources path of the player prefab, which the peer spawn command instantiates.
    /// </summary>
    public const string Player = "Net_Player/LivePlayer";

    // Weapons by prop id: muzzles (0 = melee), shot interval, damage, range, bullets, view radius/angle/height, move speed, attack sound.
    static readonly Dictionary<string, (int muzzles, float interval, float hit, float range, int bullets, float radius, float angle, float height, float speed, int audio)> Weapons =
        new Dictionary<string, (int, float, float, float, int, float, float, float, float, int)>
        {
            // A muzzle count of 0 makes Weapon build a sword component and any other count a gun
            // with that many muzzle points; the rest reaches the weapon's fields through
            // SetWeapon.
            ["1001"] = (1, 0.15f, 0.08f, 30, 30, 12, 70, 20, 0.9f, 1),
            ["1004"] = (1, 0.12f, 0.07f, 30, 35, 12, 70, 20, 0.9f, 1),
            ["1002"] = (2, 0.8f, 0.12f, 15, 8, 9, 90, 18, 0.95f, 2),
            ["1003"] = (1, 1.2f, 0.35f, 60, 5, 20, 40, 26, 0.85f, 3),
            ["1005"] = (1, 0.08f, 0.04f, 20, 40, 10, 80, 18, 1f, 1),
            ["1011"] = (0, 0.6f, 0.15f, 2.5f, 0, 8, 100, 18, 1f, 4),
            ["1012"] = (0, 1f, 0.25f, 2.5f, 0, 8, 100, 18, 0.9f, 4),
            ["1013"] = (0, 0.7f, 0.12f, 2f, 0, 8, 100, 18, 1f, 4),
        };

    // Every prop id of LivePropValue; its paths and types come from that table.
    static readonly string[] PropIds = { "1001", "1004", "1002", "1011", "1003", "1012", "1005", "1013", "2010", "2011", "2012",
        "2015", "2016", "2017", "0001", "0002", "0003", "0004", "0005", "0006", "0007", "0008", "0009" };

    public static void Register()
    {
        // Layer numbers used by Go and Prefab below: 8 for the player, 9 for ground, 12 for
        // houses, 13 for obstacles and 16 for pickups.
        foreach (var layer in new[] { (8, "Player"), (9, "Ground"), (12, "House"), (13, "Obstacle"), (16, "Props") })
        {
            Engine.LayerNames[layer.Item1] = layer.Item2;
        }
        // Each scene name maps to its builder; loading LauncherFast builds the same objects as
        // Launcher.
        Engine.RegisterScene("Launcher", Launcher);
        Engine.RegisterScene("LauncherFast", Launcher);
        Engine.RegisterScene("GameSceneBig", Game);
        // Prefabs are built here, once per Register, rather than when a scene loads.
        Prefabs();
    }

    /// <summary>
    /// An object by "Root/Child/..." from a root of the loaded scene (a root's name may hold slashes, as pooled
    /// "Net_Player/LivePlayer" does), or by "#VIEWID[/Child/...]" from a PhotonView; inactive ones included, active first.
    /// </summary>
    public static GameObject Find(string path)
    {
        // A root is matched by its whole name, which may contain '/', and the rest of the path is
        // looked up below it.
        GameObject found = null;
        foreach (var go in Engine.AllSceneObjects())
        {
            // Non-root objects get no name here, so an ordinary path can only match roots; with a
            // # path, any object carrying a PhotonView becomes a candidate named by its view id.
            string name = go.transform.parent == null ? go.name : null;
            var view = path.StartsWith("#") ? go.GetComponent<PhotonView>() : null;
            if (view != null)
            {
                name = "#" + view.viewID;
            }
            // A candidate matches when the path is its name or starts with its name plus '/':
            // 'Canvas/LauncherView/Btns' matches root Canvas and looks up LauncherView/Btns below
            // it, and '#3' is MasterControl itself.
            if (name == null || path != name && !path.StartsWith(name + "/"))
            {
                continue;
            }
            var t = path == name ? go.transform : go.transform.Find(path.Substring(name.Length + 1));
            // The first match is kept unless a later one is active in the hierarchy while the kept
            // one is not.
            if (t != null && (found == null || t.gameObject.activeInHierarchy && !found.activeInHierarchy))
            {
                found = t.gameObject;
            }
        }
        return found;
    }

    // ---- scenes ----

    static void Launcher()
    {
        Go("LauncherStart").Add<LauncherStart>();
        var canvas = MakeCanvas();
        var view = UI("LauncherView", canvas);
        var btns = UI("Btns", view);
        // Each entry is Name:Label, so MatchingBtn gets a Text child holding its label.
        Buttons(btns, "MatchingBtn:匹配", "SkinBtn:皮肤", "RankBtn:排行", "FriendBtn:好友", "ExitBtn:退出");
        Txt(Btn(btns, "Gold").transform, "GoldText");
        Texts(btns, "Version", "PlayerName");
        Drop(btns, "DropdownServer", "国服", "亚洲", "日本", "美国", "默认");
        // The name-entry panel and the tutorial panel below start hidden.
        var input = UI("InputName", btns, false);
        UI("InputField", input).Add<InputField>();
        Btn(input, "EnterName", "确定");
        var tutorial = UI("TutorialMask", view, false);
        Txt(tutorial, "Text", "左摇杆移动，右摇杆攻击；拾取道具，躲开毒圈，活到最后！");
        Btn(tutorial, "CloseBtn", "关闭");
        // Four dot images, Dot0 to Dot3, under LoadMask/Dots.
        var dots = UI("Dots", UI("LoadMask", view));
        for (int i = 0; i < 4; i++)
        {
            Img(dots, "Dot" + i);
        }
        Txt(UI("SystemMessageBackground", view), "SystemMessage");
        // LauncherView is added only after everything below it exists.
        view.Add<LauncherView>();

        var ui = UI("LiveLauncherUI", canvas).Add<LiveLauncherUI>();
        ui.dropServer = Drop(ui.transform, "DropServer", "国服", "亚洲", "日本", "美国", "默认");
        // The listeners ignore the new index and call the handlers.
        ui.dropServer.onValueChanged.AddListener(_ => ui.OnServerValueChanged());
        ui.dropMode = Drop(ui.transform, "DropMode", "生存", "计时", "团队", "离线");
        ui.dropMode.onValueChanged.AddListener(_ => ui.OnModeValueChanged());

        var rank = UI("RankItem", canvas);
        Texts(rank, "RankText", "NameText", "BestCountText", "KillCountText", "PlayCount", "BestProportion");
        rank.Add<RankItemView>();
        // The dialogs come last; Dialogs builds them only when none exist yet.
        Dialogs();
        var bmob = Go("TestBmob");
        bmob.Add<BmobUnity>();
        bmob.Add<TestBmob>();
    }

    static void Game()
    {
        var scene = Go("Scene");
        // Ground is a 400 by 1 by 400 box centred at y -0.5, so its top is at 0; the river's top
        // sits at 0.02, and the walls span y 0 to 3.
        Box(Go("Ground", scene, 0, -0.5f, 0, tag: "Ground", layer: 9), 400, 1, 400);
        Box(Go("River", scene, 0, -0.48f, -60, tag: "RiverGround", layer: 9), 200, 1, 12);
        Box(Go("Wall1", scene, 12, 1.5f, 0, tag: "Building", layer: 13), 1, 3, 10);
        Box(Go("Wall2", scene, -12, 1.5f, 15, tag: "Building", layer: 13), 10, 3, 1);
        Box(Go("Wall3", scene, 0, 1.5f, -25, tag: "Building", layer: 13), 20, 3, 1);
        House(scene, "House1", -30, 30, false);
        House(scene, "House2", 30, 30, false);
        House(scene, "House3", -30, -30, false);
        House(scene, "HouseBest", 30, -30, true);

        var canvas = MakeCanvas();
        var over = UI("GameOver", canvas, false);
        Texts(over, "Title", "PlayerName", "Ranking", "KillCount", "Gold");
        var overUI = over.Add<LiveGameOverUI>();
        var miniMap = UI("MiniMap", canvas).Add<bl_MiniMap>();

        var gm = Go("GameManager");
        // The game manager starts disabled. Scene views take fixed ids: 1 here, 2 for PoisonCircle
        // and 3 for MasterControl, while prefab views get 0.
        var lgm = gm.Add<LiveGameManager>(m => m.enabled = false);
        View(gm, 1, lgm);
        var points = Go("CreatePlayerPoints", gm);
        // Four spawn points at height 3, each 5 units off the centre on both axes.
        foreach (var p in new[] { (-5, -5), (5, -5), (-5, 5), (5, 5) })
        {
            Go("Point", points, p.Item1, 3, p.Item2);
        }
        lgm.createPlayerParent = points;
        // Set to an empty array rather than left null.
        lgm.propsArray = new GameObject[0];
        lgm._liveGameOverUI = overUI;
        lgm.miniMap = miniMap;
        // The same manager fills all four entries, so any index finds it.
        gm.Add<LiveModeManager>()._LiveGameManagerArray = new[] { lgm, lgm, lgm, lgm };

        var poison = Go("PoisonCircle");
        var pc = poison.Add<PoisonCircleControl>();
        View(poison, 2, pc);
        // MaxCircle starts inactive at (10,0,10), and MinCircle inactive at the origin.
        pc.maxCircle = Go("MaxCircle", poison, 10, 0, 10, active: false).Add<HeGizmosCircle>();
        pc.minCircle = Go("MinCircle", poison, active: false).Add<HeGizmosCircle>();
        pc.waitTimeSlider = Sld(canvas, "PoisonTime", 0, 1);
        pc.waitTimeMax = 30;
        // Radii and speeds pair up by index, one pair per stage: the first stage is 300 with 0.05,
        // the last is 20 with 0.1.
        pc.circleR = new[] { 300, 200, 120, 60, 20 };
        pc.speedvalues = new[] { 0.05f, 0.05f, 0.06f, 0.08f, 0.1f };
        // The play area's outline: a safe zone's centre is picked inside it.
        pc.p_array = new[] { Go("P1", poison, -60, 0, -120), Go("P2", poison, 120, 0, -120), Go("P3", poison, 120, 0, 120), Go("P4", poison, -60, 0, 120) };
        // TestCheck and the TestPolygon point both sit at (60,0,60), inside the square Polygon
        // builds, which runs from 50 to 80 on x and z.
        pc.testCheck = Go("TestCheck", poison, 60, 0, 60);
        var master = Go("MasterControl");
        View(master, 3, master.Add<TestMasterControl>());
        Go("LivePool").Add<LivePool>().prefabsList = new List<GameObject>();
        var poly = Go("TestPolygon").Add<TestPolygon>();
        poly.p = Go("P", poly.transform, 60, 0, 60);
        poly.p_array = Polygon(poly.transform);

        // The camera stands at (0,18,-7), the same offset the move joystick follows with.
        var cam = Go("Main Camera", null, 0, 18, -7, tag: "MainCamera");
        cam.Add<Camera>();
        Go("Blood", cam, active: false).Add<SpriteRenderer>(s => s.sprite = Blank("Blood"));
        cam.Add<LiveCameraControl>();

        canvas.Add<LivePropsUI>();
        var tool = UI("Tool", canvas);
        var quick = UI("ListTool", tool);
        foreach (var n in new[] { "Food", "Medicine", "Weapons", "Weapons1", "Weapons2", "Weapons3" })
        {
            // Quick-bar slots are all tool slots and not package slots.
            Slot(quick, n, PropType.tool, false);
        }
        var mic = Img(tool, "mic").transform;
        Buttons(UI("Child", mic, false), "Btn1:风险高，伤害大，谨慎入坑！", "Btn2:不要太自信，不宜冲锋陷阵", "Btn3:找准时机，可开启团战！");
        var pack = UI("Packge", canvas, false);
        for (int i = 0; i < 10; i++)
        {
            // Ten package slots by index: 0 to 5 tool, 6 and 7 remoteWeapon, 8 defHead and 9
            // defBody; being package slots, each carries a Toggle.
            Slot(pack, "PropItem (" + i + ")", i < 6 ? PropType.tool : i < 8 ? PropType.remoteWeapon : i == 8 ? PropType.defHead : PropType.defBody, true);
        }
        Texts(pack, "Name", "Remark");
        Buttons(pack, "Drop:丢弃", "Use:使用");
        var weapons = UI("ListTool", UI("Weapons", canvas));
        Slot(weapons, "Weapon1", PropType.remoteWeapon, false);
        Slot(weapons, "Weapon2", PropType.remoteWeapon, false);
        Txt(canvas, "BullteCountText");
        Img(UI("UseImageObj", canvas, false), "UseImage");
        Img(canvas, "LightBuff");
        Img(canvas, "DefBuff");
        Img(canvas, "ChooseWeapon");
        Tog(canvas, "Fire");
        Btn(canvas, "PackgeBtn", "背包");
        var drop = Img(canvas, "Drop", false);
        // The drop view's container image is the Drop image itself, and its receiving image is a
        // Receive child.
        var dropView = drop.gameObject.AddComponent<LiveDropView>();
        dropView.containerImage = drop;
        dropView.receivingImage = Img(drop.transform, "Receive");

        var sceneUI = UI("SceneUI", canvas).Add<LiveSceneUI>();
        var s = sceneUI.transform;
        sceneUI.scoreArray = new[] { Txt(s, "Score1"), Txt(s, "Score2"), Txt(s, "Score3") };
        sceneUI.scoreOwner = Txt(s, "ScoreOwner");
        sceneUI.kill_LiveText = Txt(s, "KillLive");
        sceneUI.killText = Txt(s, "KillMessage");
        sceneUI.tipMessageText = Txt(s, "Tip", "提示：毒圈外会持续掉体力和血量，请留意白圈位置。");
        sceneUI.OverUI = over.gameObject;
        sceneUI.joystickAttackOpenBtn = Btn(s, "JoystickAttackOpen", "摇杆攻击").gameObject;
        sceneUI.joystickAttackCloseBtn = Btn(s, "JoystickAttackClose", "按钮攻击").gameObject;
        // These buttons call the scene UI's methods directly through onClick.
        Btn(s, "LeaveBtn", "离开", sceneUI.LeaveRoomButton);
        Btn(s, "FastJoinBtn", "快速加入", sceneUI.FastJoinRandomRoom);
        Btn(over, "BackBtn", "返回大厅", sceneUI.LeaveRoom);

        var move = Joy(canvas, "MoveJoystick", "Horizontal", "Vertical");
        move.followOffset = new Vector3(0, 18, -7);
        Joy(canvas, "AttackJoystick", "HorizontalAttack", "VerticalAttack");
        // Both attack joysticks read the same axis names.
        Joy(canvas, "AttackJoystick2", "HorizontalAttack", "VerticalAttack");
        var btnLeft = UI("AttackBtnLeft", canvas).Add<ETCButton>();
        var btnRight = UI("AttackBtnRight", canvas).Add<ETCButton>();

        var setting = UI("Setting", canvas).Add<LiveSettingUI>();
        var panel = UI("SettingPanel", setting.transform, false);
        // The labels carry the localization plug-in's text component.
        Btn(setting.transform, "SettingBtn", "设置", setting.SetShowHide).transform.Find("Text").Add<LocalizationText>(l => l.key = "Setting");
        // Each settings key gets a Text object named after the key plus Label.
        foreach (var key in new[] { "Area", "Rotation", "AttackLeft", "AttackRight", "Language" })
        {
            Txt(panel, key + "Label").transform.Add<LocalizationText>(l => l.key = key);
        }
        setting.settingUI = panel.gameObject;
        // Area runs 0 to 1 and rotation 1 to 15; each change listener ignores the value and calls
        // the matching handler.
        setting.attackJoystickAreaSlider = Sld(panel, "AreaSlider", 0, 1, _ => setting.AreaSliderOnChange());
        setting.attackJoystickRotationSlider = Sld(panel, "RotationSlider", 1, 15, _ => setting.RotationSliderOnChange());
        setting.attackLeftBtn = Tog(panel, "AttackLeftToggle", _ => setting.AttackLeftToggleOnChange());
        setting.attackRightBtn = Tog(panel, "AttackRightToggle", _ => setting.AttackRightToggleOnChange());
        setting.languageDropdown = Drop(panel, "Language", "中文", "English");
        setting.languageDropdown.onValueChanged.AddListener(_ => setting.LanguageDropChange());
        setting.btnLeft = btnLeft;
        setting.btnRight = btnRight;
        Dialogs();
    }

    static void House(Transform scene, string name, float x, float z, bool best)
    {
        var h = Go(name, scene, x, 0, z, layer: 12);
        // The house's trigger box is 12 by 12; a best house is 10 high centred at 5, so it spans 0
        // to 10, and others are 4 high centred at 2.
        Box(h, 12, best ? 10 : 4, 12, true).center = new Vector3(0, best ? 5 : 2, 0);
        var roof = Go("Ceiling", h, 0, 4, 0).Add<MeshRenderer>(Mat).gameObject;
        // The conditional's type is LiveHouse, so both kinds get the ceiling and prop points
        // through it; the best house is cast back for its own fields.
        var house = best ? h.Add<LiveHouseBest>() : h.Add<LiveHouse>();
        house.ceiling = roof;
        // Three prop points inside, at height 0.5.
        house.createPropPoints = new[] { Go("PropPoint1", h, -3, 0.5f, 0), Go("PropPoint2", h, 0, 0.5f, 3), Go("PropPoint3", h, 3, 0.5f, 0) };
        if (best)
        {
            var b = (LiveHouseBest)house;
            b.ceilingArray = new[] { roof, Go("Ceiling2", h, 0, 8, 0).Add<MeshRenderer>(Mat).gameObject };
            // The best house has a second ceiling at 8 and one floor height of 3.5.
            b.floorHeight = new[] { 3.5f };
        }
    }

    static Transform[] Polygon(Transform parent)
    {
        // A 30 by 30 square, its corners in order around it.
        return new[] { Go("P1", parent, 50, 0, 50), Go("P2", parent, 80, 0, 50), Go("P3", parent, 80, 0, 80), Go("P4", parent, 50, 0, 80) };
    }

    // The message and confirm boxes are resident (DontDestroyOnLoad, as LiveErrorMessageUI says), so a message shown just
    // before a scene load stays in sight: built once, under a root of their own ("Canvas" is the scene's, found by name).
    static void Dialogs()
    {
        // Both scene builders call this; once a LiveErrorMessageUI exists, for example after
        // Launcher, the Game load keeps that set instead of building a second one.
        if (UnityEngine.Object.FindObjectOfType<LiveErrorMessageUI>() != null)
        {
            return;
        }
        // The root gets its own Canvas component, since its name is not Canvas.
        var canvas = UI("Dialogs", null);
        canvas.Add<Canvas>();
        UnityEngine.Object.DontDestroyOnLoad(canvas.gameObject);
        var error = UI("ErrorMessageUI", canvas);
        Txt(UI("MessageBox", error, false), "Text");
        error.Add<LiveErrorMessageUI>();
        var confirm = UI("ConfirmBoxUI", canvas);
        var box = UI("Box", confirm, false);
        Txt(box, "Text");
        Buttons(box, "YesBtn:是", "NoBtn:否");
        confirm.Add<LiveConfirmBoxUI>();
    }

    static void Slot(Transform parent, string name, PropType type, bool packge)
    {
        var t = UI(name, parent);
        // An empty slot shows a blank sprite named kong.
        Img(t, "Icon").sprite = Blank("kong");
        Texts(t, "Name", "Count");
        if (packge)
        {
            t.Add<Toggle>();
        }
        t.Add<LivePropIconView>(v =>
        {
            // A slot starts with no prop id, and it counts as a weapon slot for every type except
            // tool.
            v.propId = string.Empty;
            v.propType = type;
            v.isPackge = packge;
            v.isWeapon = type != PropType.tool;
        });
    }

    static ETCJoystick Joy(Transform canvas, string name, string x, string y)
    {
        var j = UI(name, canvas).Add<ETCJoystick>();
        j.axisX.axisName = x;
        j.axisY.axisName = y;
        return j;
    }

    // ---- Resources ----

    static void Prefabs()
    {
        foreach (var id in PropIds)
        {
            // Each id's paths and type come from LivePropValue; every id gets a pickup prefab and,
            // unless one is already registered, an icon sprite.
            var pp = LivePropValue.GetInstance().GetPropperties(id);
            Pickup(pp);
            SpritePrefab(pp.PropIconPath);
            if (Weapons.ContainsKey(id))
            {
                // Ids in Weapons also get a held-weapon prefab at their show-item path.
                Weapon(Prefab(pp.ShowItemPath), id, pp);
            }
            else if (pp.PropType == PropType.defBody || pp.PropType == PropType.defHead)
            {
                // Level 2, as for 2011 or 2016, gives (1 % 5) + 1 = 2 and (6 % 5) + 1 = 2, so body
                // armour gets 0.2, head armour 0.15, and the chance is 0.5.
                int level = (id[3] - '0') % 5 + 1; // 2010-2012 and 2015-2017: Lv1-3
                Prefab(pp.ShowItemPath).Add<LiveDefBase>(d =>
                {
                    d.defId = id;
                    d.defName = pp.PropName;
                    d.defRemark = (pp.PropType == PropType.defBody ? "减少伤害" : "有几率减少伤害") + " Lv" + level;
                    d.equipmentType = pp.PropType == PropType.defBody ? EquipmentType.DefBody : EquipmentType.DefHead;
                    d.iconPath = pp.PropIconPath;
                    d.defValue = pp.PropType == PropType.defBody ? 0.1f * level : 0.05f + 0.05f * level;
                    d.defChance = 0.1f + 0.2f * level;
                    View(d, 0);
                });
            }
        }
        // The two throwables: the grenade with damage 0.8 and the smoke grenade with 0, both with
        // range 6.
        Throws("Net_Weapon/SA_Wep_Grenade", "0007", "手榴弹", "Sprite/shoulei", 0.8f, 6);
        Throws("Net_Weapon/SA_Wep_SmokeGrenade", "0008", "烟雾弹", "Sprite/yanwu", 0, 6);
        // Two more icons, registered by the same rule as the prop icons.
        foreach (var s in new[] { "Sprite/kong", "Sprite/quan" })
        {
            SpritePrefab(s);
        }

        // The buildable prefab is tagged PlayerBuilding, with a 3 by 3 by 1 box spanning heights 0
        // to 3, one health point, an effect point at 1.5, and a view observing it.
        var building = Prefab("Net_Other/BuildLouTi", "PlayerBuilding");
        Box(building, 3, 3, 1).center = new Vector3(0, 1.5f, 0);
        building.Add<MeshRenderer>(Mat);
        building.Add<LivePlayerBuilding>(b =>
        {
            b.Health = 1;
            b.FX_point = Go("FX_point", building, 0, 1.5f, 0);
        });
        View(building, 0, building.GetComponent<LivePlayerBuilding>());
        var bullet = Prefab("Net_Other/BulletGun2");
        bullet.Add<TrailRenderer>();
        bullet.Add<LiveBullet>();
        var wood = Prefab("Net_Other/WoodCase");
        Box(wood, 1, 1, 1).center = new Vector3(0, 0.5f, 0);
        wood.Add<MeshRenderer>(Mat);
        View(wood, 0);
        var dummy = Prefab("Net_Other/LiveDummy");
        Go("Model", dummy, 0, 0, 0).Add<SkinnedMeshRenderer>(Mat);
        dummy.Add<LiveDummy>();
        View(dummy, 0);
        // Effects whose destoryTimeMax is 1, 10 and 1; each view observes its LiveThrowsFx.
        foreach (var fx in new[] { ("FX_Fire", 1f), ("FX_Smoke", 10f), ("FX_Wood", 1f) })
        {
            var f = Prefab("Net_FX/" + fx.Item1);
            f.Add<ParticleSystem>();
            View(f, 0, f.Add<LiveThrowsFx>(x => x.destoryTimeMax = fx.Item2));
        }

        // The default skin's texture and mesh resources.
        Engine.RegisterResource("PlayerModel/Texture/Default", new Texture2D(64, 64) { name = "Default" });
        Prefab("PlayerModel/Mesh/Default").Add<SkinnedMeshRenderer>(r => r.sharedMesh = new Mesh { name = "Default" });

        // The head-up UI is a prefab object but is not registered as a resource; it reaches the
        // player only through PlayerUiPrefab.
        var headUI = Engine.NewPrefab("PlayerUI");
        headUI.AddComponent<RectTransform>();
        Txt(headUI.transform, "PlayerName");
        Sld(headUI.transform, "Health", 0, 1);
        headUI.AddComponent<LivePlayerUI>();
        PlayerPrefab(headUI);
    }

    static void PlayerPrefab(GameObject headUI)
    {
        // The player prefab is tagged Player and put on layer 8.
        var p = Prefab(Player, "Player", 8);
        var model = Go("ModelRoot", p);
        Go("Shadows", model).Add<MeshRenderer>(Mat);
        var body = Go("Model", model).Add<SkinnedMeshRenderer>(Mat);
        // Four attachment points under the model, each a LiveWeaponHand naming its place: the
        // hands at x ±0.3, height 1.2 and 0.4 forward, the head at 1.8 and the body at 1.2.
        foreach (var h in new[] { (LeftOrRight.LeftHand, -0.3f, 1.2f, 0.4f), (LeftOrRight.RightHand, 0.3f, 1.2f, 0.4f), (LeftOrRight.Head, 0, 1.8f, 0), (LeftOrRight.Body, 0, 1.2f, 0) })
        {
            Go(h.Item1.ToString(), body.transform, h.Item2, h.Item3, h.Item4).Add<LiveWeaponHand>().hand = h.Item1;
        }
        var fistGo = Go("WeaponFist", model, 0, 0, 0);
        fistGo.Add<LiveWeaponRPC>();
        var fist = fistGo.Add<LiveWeaponFist>();
        // Bare hands use id 1000, which PropIds does not hold, so the prop loop builds nothing for
        // it; its two hit points are 0.7 ahead at hand height.
        SetWeapon(fist, "1000", "拳头", "赤手空拳", "Sprite/quan", EquipmentType.Sword, 0.8f, 0.05f, 1.5f, 0, 8, 100, 18, 1, 0);
        fist.hit1T = Go("hit1T", fistGo, -0.3f, 1.2f, 0.7f);
        fist.hit2T = Go("hit2T", fistGo, 0.3f, 1.2f, 0.7f);
        View(fistGo, 0);
        // An inactive line renderer with two points.
        Go("FX_Line", p, 0, 1, 0.5f, false).Add<LineRenderer>(l => l.positionCount = 2);
        Go("View", p, 0, 0.1f, 0).Add<MeshFilter>().gameObject.AddComponent<MeshRenderer>();
        Go("jiangluosan", p, 0, 2.5f, 0).Add<MeshRenderer>(Mat);
        Go("Throw", p, 1, 0, 5);
        var blood = Go("BloodFx", p, 0, 1, 0).Add<ParticleSystem>();
        var pick = Go("PickFx", p, 0, 0.5f, 0).Add<ParticleSystem>();

        // The controller spans y 0 to 2.2 (centre 1.1, height 2.2), with a radius of 0.5.
        p.Add<CharacterController>(c =>
        {
            c.center = new Vector3(0, 1.1f, 0);
            c.radius = 0.5f;
            c.height = 2.2f;
        });
        // State rules on layer 0: Idle tests Speed_f below 0.1, and Run's rule holds in any state.
        p.Add<Animator>(a =>
        {
            a.AddStateRule(0, "Idle", x => x.GetFloat("Speed_f") < 0.1f);
            a.AddStateRule(0, "Run", x => true);
        });
        p.Add<AudioSource>();
        // The listener starts disabled on the prefab.
        p.Add<AudioListener>(l => l.enabled = false);
        var transformView = p.Add<PhotonTransformView>();
        var manager = p.Add<LivePlayerManager>(m =>
        {
            m.PlayerUiPrefab = headUI;
            m.WeaponsList = new GameObject[0];
        });
        p.Add<LiveAnimation>();
        p.Add<LiveAudio>(a =>
        {
            a.isPlayAudio = true;
            a.Attacks = Clips("Attack", 5);
            a.AttackError = Clip("AttackError");
            a.BeHit = Clip("BeHit");
            a.Death = Clip("Death");
            a.Pickup = Clip("Pickup");
            a.Step = Clip("Step");
            a.ReloadButtle = Clip("ReloadButtle");
            a.NeedReload = Clip("NeedReload");
            a.m_FootstepSounds = Clips("Footstep", 3);
            a._bloodFx = blood;
            a._pickFx = pick;
        });
        p.Add<LivePropsManager>();
        p.Add<LivePlayerAttack>();
        p.Add<LivePlayerSkinManager>();
        p.Add<LivePlayerSpeark>().speakClip = Clips("Speak", 7);
        // Field control gets the body's renderer and the shadow's, which is looked up by path
        // because only its object was kept.
        p.Add<LivePlayerFieldControl>().renders = new Renderer[] { body, p.Find("ModelRoot/Shadows").GetComponent<MeshRenderer>() };
        // The view observes the manager and then the transform view.
        View(p, 0, manager, transformView);
    }

    static void Weapon(Transform t, string id, PropProperties pp)
    {
        var w = Weapons[id];
        t.Add<LiveWeaponRPC>();
        LiveWeaponBase weapon;
        // Muzzles sit 1 ahead at height 0.2, spaced 0.1 apart on x: the two-muzzle 1002 gets them
        // at x 0 and 0.1.
        if (w.muzzles > 0)
        {
            var gun = t.Add<LiveWeaponGun1>();
            gun.point = new Transform[w.muzzles];
            for (int i = 0; i < w.muzzles; i++)
            {
                gun.point[i] = Go("Muzzle" + i, t, 0.1f * i, 0.2f, 1f);
            }
            weapon = gun;
        }
        else
        {
            weapon = t.Add<LiveWeaponSword1>();
        }
        // The display name is the last segment of the pickup path, with every 'Weas' and 'SA_Wep_'
        // removed.
        string name = pp.PickUpPath.Substring(pp.PickUpPath.LastIndexOf('/') + 1).Replace("Weas", "").Replace("SA_Wep_", "");
        SetWeapon(weapon, id, name, pp.PropRemark, pp.PropIconPath, w.muzzles > 0 ? EquipmentType.Gun : EquipmentType.Sword,
            w.interval, w.hit, w.range, w.bullets, w.radius, w.angle, w.height, w.speed, w.audio);
        // Guns get recoil 5, melee weapons 0.
        weapon.recoilVlaue = w.muzzles > 0 ? 5 : 0;
        View(t, 0);
    }

    static void Throws(string path, string id, string name, string icon, float hit, float range)
    {
        var t = Prefab(path);
        // A kinematic body, a sphere of radius 0.2, a trail and audio; the view observes the
        // transform view.
        t.Add<Rigidbody>(r => r.isKinematic = true);
        t.Add<SphereCollider>(c => c.radius = 0.2f);
        t.Add<TrailRenderer>();
        t.Add<AudioSource>();
        t.Add<LiveWeaponRPC>();
        var view = t.Add<PhotonTransformView>();
        var w = t.Add<LiveWeaponThrows>(x =>
        {
            x.audio1 = Clip("ThrowHit");
            x.forceForward = 7; // about 11 units whatever the hold time: range = 2 * forceForward * forceUp / g
            x.forceUp = 8;
        });
        // Throwables get an interval of 0.5 and one round, and a view 8 wide, 100 degrees and 18
        // high.
        SetWeapon(w, id, name, name, icon, EquipmentType.Throwing, 0.5f, hit, range, 1, 8, 100, 18, 1, 0);
        View(t, 0, view);
    }

    static void SetWeapon(LiveWeaponBase w, string id, string name, string remark, string icon, EquipmentType type, float interval, float hit,
        float range, int bullets, float radius, float angle, float height, float speed, int audio)
    {
        w.weaponId = id;
        w.weaponName = name;
        w.weaponRemark = remark;
        w.iconPath = icon;
        w.equipmentType = type;
        // The animator weapon type is the equipment type's integer value.
        w.animatorWeaponType = (int)type;
        w.attackInterval = interval;
        w.attackAnimatorSpeed = 1;
        w.hitValue = hit;
        w.shootDistance = range;
        // A weapon starts fully loaded, with current equal to max.
        w.bullteCountMax = w.bullteCountCurr = bullets;
        w.fieldViewRadius = radius;
        w.fieldViewAngle = angle;
        w.fieldViewHeigh = height;
        w.moveSpeedValue = speed;
        w.audioIndex = audio;
    }

    static void Pickup(PropProperties pp)
    {
        // Pickups are tagged Props on layer 16, with a 1 unit trigger box and a count of 1.
        var t = Prefab(pp.PickUpPath, "Props", 16);
        Box(t, 1, 1, 1, true);
        t.Add<MeshRenderer>(Mat);
        t.Add<LivePickupItem>(i =>
        {
            i.type = pp.PropType;
            i.propId = pp.PropId;
            i.count = 1;
        });
        View(t, 0);
    }

    static void SpritePrefab(string path)
    {
        // A sprite is registered only when nothing is at that path yet, so an icon shared between
        // props, or listed again later, is built once; the sprite is named after the path's last
        // segment.
        if (Resources.Load(path) == null)
        {
            Prefab(path).Add<SpriteRenderer>(s => s.sprite = Blank(path.Substring(path.LastIndexOf('/') + 1)));
        }
    }

    // ---- small builders ----

    static Transform Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true, string tag = null, int layer = -1)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            // Parented without keeping world position, so x, y and z are local to the parent.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, z);
        // The layer is the one given, else the parent's, else 0, so children of a house stay on
        // layer 12.
        go.layer = layer >= 0 ? layer : parent != null ? parent.gameObject.layer : 0;
        if (tag != null)
        {
            go.tag = tag;
        }
        if (!active)
        {
            go.SetActive(false);
        }
        return go.transform;
    }

    static Transform Prefab(string path, string tag = null, int layer = 0)
    {
        // The prefab is named after the path's last segment and registered under the full path:
        // Net_Other/BulletGun2 makes BulletGun2.
        var go = Engine.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
        go.layer = layer;
        if (tag != null)
        {
            go.tag = tag;
        }
        Engine.RegisterResource(path, go);
        return go.transform;
    }

    static T Add<T>(this Transform t, Action<T> set = null) where T : Component
    {
        // set runs on the new component after AddComponent and before it is returned.
        var c = t.gameObject.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    static void View(Component c, int viewId, params Component[] observed)
    {
        var pv = c.gameObject.AddComponent<PhotonView>();
        pv.viewID = viewId;
        // Observed components keep the order given; passing none gives an empty list.
        pv.ObservedComponents = new List<Component>(observed);
    }

    static BoxCollider Box(Transform t, float x, float y, float z, bool trigger = false)
    {
        return t.Add<BoxCollider>(c =>
        {
            c.size = new Vector3(x, y, z);
            c.isTrigger = trigger;
        });
    }

    static void Mat(Renderer r)
    {
        // Each renderer gets a new material rather than a shared one.
        r.sharedMaterial = new Material(Shader.Find("Mobile/Diffuse"));
    }

    static Sprite Blank(string name)
    {
        // A blank 4 by 4 texture, used whole as the sprite, with the pivot at its centre.
        var s = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    static AudioClip Clip(string name)
    {
        // 22050 samples at 44100 Hz in mono, which is half a second.
        return AudioClip.Create(name, 22050, 1, 44100, false);
    }

    static AudioClip[] Clips(string name, int n)
    {
        // Named with their index: Clips("Attack", 5) gives Attack0 to Attack4.
        var clips = new AudioClip[n];
        for (int i = 0; i < n; i++)
        {
            clips[i] = Clip(name + i);
        }
        return clips;
    }

    // ---- UI ----

    static Transform MakeCanvas()
    {
        // A root named Canvas with a Canvas component.
        var t = UI("Canvas", null);
        t.Add<Canvas>();
        return t;
    }

    static Transform UI(string name, Transform parent, bool active = true)
    {
        var t = Go(name, parent, active: active);
        // Every UI object gets a RectTransform, returned as its Transform.
        t.gameObject.AddComponent<RectTransform>();
        return t.GetComponent<RectTransform>();
    }

    static Text Txt(Transform parent, string name, string text = "")
    {
        return UI(name, parent).Add<Text>(x => x.text = text);
    }

    static void Texts(Transform parent, params string[] names)
    {
        foreach (var n in names)
        {
            Txt(parent, n);
        }
    }

    // "Name:Label" each
    static void Buttons(Transform parent, params string[] buttons)
    {
        foreach (var b in buttons)
        {
            // Each entry is split at its colons: the name comes before, the label after.
            Btn(parent, b.Split(':')[0], b.Split(':')[1]);
        }
    }

    static Image Img(Transform parent, string name, bool active = true)
    {
        return UI(name, parent, active).Add<Image>();
    }

    static Button Btn(Transform parent, string name, string label = null, UnityAction click = null)
    {
        // A button is an Image object plus a Button, with its label in a Text child named Text;
        // the click handler is optional.
        var b = Img(parent, name).transform.Add<Button>();
        if (label != null)
        {
            Txt(b.transform, "Text", label);
        }
        if (click != null)
        {
            b.onClick.AddListener(click);
        }
        return b;
    }

    static Toggle Tog(Transform parent, string name, UnityAction<bool> changed = null)
    {
        var t = Img(parent, name).transform.Add<Toggle>();
        // Each toggle gets a Checkmark image child.
        Img(t.transform, "Checkmark");
        if (changed != null)
        {
            t.onValueChanged.AddListener(changed);
        }
        return t;
    }

    static Slider Sld(Transform parent, string name, float min, float max, UnityAction<float> changed = null)
    {
        // The range is set as the slider is added, before any listener is attached.
        var s = UI(name, parent).Add<Slider>(x =>
        {
            x.minValue = min;
            x.maxValue = max;
        });
        if (changed != null)
        {
            s.onValueChanged.AddListener(changed);
        }
        return s;
    }

    static Dropdown Drop(Transform parent, string name, params string[] options)
    {
        var d = Img(parent, name).transform.Add<Dropdown>();
        // The caption is a Label child showing the first option, and the options follow in order;
        // the value itself is not set here.
        d.captionText = Txt(d.transform, "Label", options[0]);
        foreach (var o in options)
        {
            d.options.Add(new Dropdown.OptionData(o));
        }
        return d;
    }
}
