/*
 * Keeps the data read from the Bmob cloud in static fields, so any code can read it without
 * another query; the classes after it are rows of the cloud tables named in their comments.
 * BmobService sets playerData when it creates a player and reads it back when adding a match
 * result. The two Find helpers search the loaded lists in order: they give null when no row
 * matches and throw when the list was never assigned.
 */
using System.Collections.Generic;
using cn.bmob.io;

/// <summary>
/// 从后台读到的数据，整个进程只加载一次（isLoad）。
/// </summary>
public class ServiceDataManager
{
    public static bool isLoad;

    /// <summary>
    /// 已完成的加载：道具、参数、皮肤、本机玩家，共 loadCountMax 个。
    /// </summary>
    public static int loadCount;

    public const int loadCountMax = 4;

    public static PlayerData playerData;

    public static ServerVersionData serverVersion;

    public static List<PropsServerData> propsServerDataList;

    /// <summary>
    /// Unlike the list fields, which stay null until assigned, this starts as an empty dictionary.
    /// </summary>
    public static Dictionary<string, int> parameterDic = new Dictionary<string, int>();

    public static List<SkinData> skinServerDataList;

    public static List<SystemMessageData> systemMessageDataList;

    public static SystemMessageData FindSystemMessageByType(string type)
    {
        // When several rows share a type, only the first one in the list is returned.
        return systemMessageDataList.Find(m => m.messageType == type);
    }

    public static SkinData FindSkinDataByNO(string skinNo)
    {
        return skinServerDataList.Find(s => s.SkinNo == skinNo);
    }
}

/// <summary>
/// 后台消息携带的数据（列表或单个对象）。
/// </summary>
public class ServiceData
{
    public object data;
}

/// <summary>
/// 玩家表 Player，按设备号找本机玩家。
/// </summary>
public class PlayerData : BmobTable
{
    public string playerName;

    public string deviceId;

    public int gold;

    public string currSkinNo;

    /// <summary>
    /// "Plugin" 表示被标记为外挂。
    /// </summary>
    public string Remark;

    public int killCount;

    public int winCount;

    public int playCount;
}

/// <summary>
/// 道具表 Props：掉落几率（0~1）和是否掉落。
/// </summary>
public class PropsServerData : BmobTable
{
    public string propName;

    public float dropChance;

    public bool isDrop;
}

/// <summary>
/// 参数表 Parameter。
/// </summary>
public class ParameterData : BmobTable
{
    public string ParamName;

    public int ParamValue;

    public string Remark;
}

/// <summary>
/// 皮肤表 Skin。
/// </summary>
public class SkinData : BmobTable
{
    public string SkinNo;

    public string SkinTexture;

    public string SkinBone;
}

/// <summary>
/// 公告表 SystemMessage。
/// </summary>
public class SystemMessageData : BmobTable
{
    public string messageType;

    public string messageContent;
}

/// <summary>
/// 版本表 Version。
/// </summary>
public class ServerVersionData : BmobTable
{
    public string version;
}
