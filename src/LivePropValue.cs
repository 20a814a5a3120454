/*
 * Lazily built, process-wide table of every prop's static properties, keyed by string id.
 * LivePropsManager reads it to learn a prop's kind and use time, and which prefabs to spawn for
 * its ground pickup and its held or placed form. Entries are fixed at construction; nothing shown
 * adds or removes them later.
 */
using System.Collections.Generic;

public class LivePropValue
{
    /// <summary>
    /// Null until the first GetInstance call, which builds the whole table once.
    /// </summary>
    private static LivePropValue _LivePropValue;
    private List<PropProperties> PropProppertiesList;

    private LivePropValue()
    {
        PropProppertiesList = new List<PropProperties>();
        // Argument order: id, name, remark, weight, type, use time, usable while moving, keep
        // time, icon, pickup prefab, shown item prefab.
        // Add order doesn't change lookups unless two entries share an id. In that case the
        // earlier one wins.
        PropProppertiesList.Add(new PropProperties("1001", "枪", "枪", 10, PropType.remoteWeapon, 2.0f,
            false, 0.0f, "Sprite/gun1", "Net_Pickup/WeasAssaultRifle01", "Net_Weapon/SA_Wep_AssaultRifle01"));
        // The ids starting with 1 are remoteWeapon entries. Their ShowItemPath is the held prefab
        // that LivePropsManager instantiates and parents to a hand mount.
        PropProppertiesList.Add(new PropProperties("1004", "枪", "枪", 10, PropType.remoteWeapon, 2.0f,
            false, 0.0f, "Sprite/gun4", "Net_Pickup/WeasAssaultRifle02", "Net_Weapon/SA_Wep_AssaultRifle02"));

        PropProppertiesList.Add(new PropProperties("1002", "枪", "枪", 10, PropType.remoteWeapon, 2.0f,
            false, 0.0f, "Sprite/gun2", "Net_Pickup/WeasDoublebarrelShotgun", "Net_Weapon/SA_Wep_DoublebarrelShotgun"));
        PropProppertiesList.Add(new PropProperties("1011", "枪", "枪", 10, PropType.remoteWeapon, 2.0f,
            false, 0.0f, "Sprite/dao1", "Net_Pickup/WeasSA_Wep_Katana", "Net_Weapon/SA_Wep_Katana"));


        PropProppertiesList.Add(new PropProperties("1003", "枪", "枪", 10, PropType.remoteWeapon, 2.0f,
            false, 0.0f, "Sprite/gun3", "Net_Pickup/WeasSA_Wep_Rifle02", "Net_Weapon/SA_Wep_Rifle02"));


        PropProppertiesList.Add(new PropProperties("1012", "枪", "枪", 10, PropType.remoteWeapon, 2.0f,
            false, 0.0f, "Sprite/chui", "Net_Pickup/WeasSA_Wep_SledgeHammer", "Net_Weapon/SA_Wep_SledgeHammer"));


        PropProppertiesList.Add(new PropProperties("1005", "枪", "枪", 10, PropType.remoteWeapon, 2.0f,
            false, 0.0f, "Sprite/gun5", "Net_Pickup/WeasSA_Wep_SMG", "Net_Weapon/SA_Wep_SMG"));


        PropProppertiesList.Add(new PropProperties("1013", "枪", "枪", 10, PropType.remoteWeapon, 2.0f,
            false, 0.0f, "Sprite/guo", "Net_Pickup/WeasSA_Wep_Guo", "Net_Weapon/SA_Wep_Guo"));

        
        // Armour entries are split into defBody and defHead. Their ShowItemPath is instantiated
        // and parented to the body or head mount, and their PickUpPath is what gets dropped when
        // the slot is emptied.
        PropProppertiesList.Add(new PropProperties("2010", "防弹衣1", "枪", 10, PropType.defBody, 2.0f, false,
            0.0f, "Sprite/guo", "Net_Pickup/Def_Pickup_Body_1", "Net_Def/Def_Body_1"));
        PropProppertiesList.Add(new PropProperties("2011", "防弹衣2", "枪", 10, PropType.defBody, 2.0f, false,
            0.0f, "Sprite/guo", "Net_Pickup/Def_Pickup_Body_2", "Net_Def/Def_Body_2"));
        PropProppertiesList.Add(new PropProperties("2012", "防弹衣3", "枪", 10, PropType.defBody, 2.0f, false,
            0.0f, "Sprite/guo", "Net_Pickup/Def_Pickup_Body_3", "Net_Def/Def_Body_3"));
        PropProppertiesList.Add(new PropProperties("2015", "头盔1", "枪", 10, PropType.defHead, 2.0f, false, 0.0f,
            "Sprite/guo", "Net_Pickup/Def_Pickup_Head_1", "Net_Def/Def_Head_1"));
        PropProppertiesList.Add(new PropProperties("2016", "头盔2", "枪", 10, PropType.defHead, 2.0f, false, 0.0f,
            "Sprite/guo", "Net_Pickup/Def_Pickup_Head_2", "Net_Def/Def_Head_2"));
        PropProppertiesList.Add(new PropProperties("2017", "头盔3", "枪", 10, PropType.defHead, 2.0f, false, 0.0f,
            "Sprite/guo", "Net_Pickup/Def_Pickup_Head_3", "Net_Def/Def_Head_3"));

        // Consumables 0001 to 0005 have an empty ShowItemPath, and their effect is applied in
        // LivePropsManager.UsePropsResults. Use times are in seconds. For example, the 2.0 s entry
        // here must be used without moving, while 0003 (1 s) can be used on the move.
        PropProppertiesList.Add(new PropProperties("0001", "急救箱", "可以将血量补满", 10, PropType.consumption, 2.0f,
            false, 0.0f, "Sprite/yao", "Net_Pickup/PropsMedicine", string.Empty));
        PropProppertiesList.Add(new PropProperties("0002", "食物", "可以将体力补满，在毒圈区域优先扣体力", 10, PropType.consumption,
            2.0f, false, 0.0f, "Sprite/shiwu", "Net_Pickup/PropsFood", string.Empty));
        PropProppertiesList.Add(new PropProperties("0003", "弹药箱", "可以将子弹补满", 10, PropType.consumption, 1f,
            true, 0.0f, "Sprite/danyao", "Net_Pickup/PropsWeapons", string.Empty));
        PropProppertiesList.Add(
            new PropProperties("0004", "瞄准线", "给武器增加瞄准线，持续25秒", 10, PropType.consumption, 1f, true, 0.0f, "Sprite/miaozhun",
                "Net_Pickup/PropsLight", string.Empty));
        PropProppertiesList.Add(
            new PropProperties("0005", "防御道具", "给人物增加40%防御属性，持续15秒", 10, PropType.consumption, 1f, true, 0.0f, "Sprite/fang",
                "Net_Pickup/PropsDef1", string.Empty));

        // Consumables 0006 to 0009 do instantiate their ShowItemPath on use: a decoy, two
        // throwables held in the right hand, and a buildable object.
        PropProppertiesList.Add(new PropProperties("0006", "假人", "在原地放置一个假人，来吸引火力。", 10, PropType.consumption,
            3f, false, 0.0f, "Sprite/fang", "Net_Pickup/PropsBody", "Net_Other/LiveDummy"));
        PropProppertiesList.Add(new PropProperties("0007", "手榴弹", "手榴弹,对范围内造成大量伤害。", 10, PropType.consumption, 0.1f, true,
            0.0f, "Sprite/shoulei", "Net_Pickup/PropsGrenade", "Net_Weapon/SA_Wep_Grenade"));
        PropProppertiesList.Add(
            new PropProperties("0008", "烟雾弹", "烟雾弹，在范围内产生烟雾效果。", 10, PropType.consumption, 0.1f, true, 0.0f, "Sprite/yanwu",
                "Net_Pickup/PropsSmokeGrenade", "Net_Weapon/SA_Wep_SmokeGrenade"));
        PropProppertiesList.Add(new PropProperties("0009", "木材", "可以制作各种物体。", 10, PropType.consumption, 2f, false,
            0.0f, "Sprite/mucai", "Net_Pickup/PropsWood", "Net_Other/BuildLouTi"));
    }

    /// <summary>
    /// Creates the single table on the first call and returns that same instance on later calls.
    /// </summary>
    public static LivePropValue GetInstance()
    {
        if (_LivePropValue == null)
            _LivePropValue = new LivePropValue();
        return _LivePropValue;
    }

    /// <summary>
    ///     获取道具的属性
    /// </summary>
    /// <returns>道具对象</returns>
    /// <param name="propid">道具编号</param>
    public PropProperties GetPropperties(string propid)
    {
        // Because PropProperties is a struct, a missing id yields a default value with null
        // strings and PropType at its default, never null. Callers cannot test the result for
        // null.
        return PropProppertiesList.Find(pp => pp.PropId == propid);
    }
}

/// <summary>
/// Plain value type, so each lookup hands back a copy, and changing a returned copy leaves the
/// table unchanged.
/// </summary>
public struct PropProperties
{
    public string PropId;
    public string PropName;
    public string PropRemark;
    public int PropHeavy;

    public PropType PropType;

    //使用时间
    public float PropUseTime;

    //是否可以移动使用
    public bool PropCanMoveUse;

    //使用后持续时间
    public float PropKeepTime;

    public string PropIconPath;
    /// <summary>
    /// PickUpPath is instantiated as a ground pickup when the prop is dropped. ShowItemPath is
    /// instantiated when the prop is equipped or used.
    /// </summary>
    public string PickUpPath;
    public string ShowItemPath;

    public PropProperties(string PropId, string PropName, string PropRemark, int PropHeavy, PropType PropType,
        float PropUseTime, bool PropCanMoveUse, float PropKeepTime, string PropIconPath, string PickUpPath,
        string ShowItemPath)
    {
        this.PropId = PropId;
        this.PropName = PropName;
        this.PropRemark = PropRemark;
        this.PropHeavy = PropHeavy;
        this.PropType = PropType;

        //使用时间
        this.PropUseTime = PropUseTime;
        //是否可以移动使用
        this.PropCanMoveUse = PropCanMoveUse;
        //使用后持续时间
        this.PropKeepTime = PropKeepTime;

        this.PropIconPath = PropIconPath;
        this.PickUpPath = PickUpPath;
        this.ShowItemPath = ShowItemPath;
    }
}
