/// <summary>
/// 对局模式，顺序与模式下拉框（LiveLauncherUI.selectModeValue）一致。
/// </summary>
public enum GameMode
{
    Live,
    Time,
    Team,
    Offline
}

/// <summary>
/// 装备类型，决定挂点（右手、左手、身体、头部）。
/// </summary>
public enum EquipmentType
{
    Sword,
    Gun,
    Throwing,
    DefBody,
    DefHead
}

/// <summary>
/// 道具类型：tool 是界面上的道具格，consumption 是道具表里的消耗品。
/// </summary>
public enum PropType
{
    tool,
    consumption,
    remoteWeapon,
    meleeWeapon,
    defBody,
    defHead
}

/// <summary>
/// 装备挂点。
/// </summary>
public enum LeftOrRight
{
    LeftHand,
    RightHand,
    Head,
    Body
}

/// <summary>
/// 上一次攻击的方式；默认 AutoZero 表示还没有用摇杆攻击过。
/// </summary>
public enum AttackType
{
    AutoZero,
    Joystick
}

/// <summary>
/// 背包里的一种消耗品及其数量。
/// </summary>
public class PlayerProp
{
    public string propId;
    public int count;

    public PlayerProp(string propId, int count)
    {
        this.propId = propId;
        this.count = count;
    }
}
