/*
 * Wraps the Bmob SDK component: each query or write goes through BmobUnity, and its result reaches
 * game code as a queued message on the service's MessageManager. The message type names the
 * request (GETPLAYER, CREATEPLAYER, REFRESHGOLD and so on), and its data is a ServiceData.
 * ServiceManager keeps one BmobService and replaces it once its BmobUnity object is destroyed, so
 * listeners must be added to the service GetService returns and added again after it changes.
 * Errors are only logged and send no message, so a listener waiting on a failed request gets
 * nothing. Replies arrive only when some caller runs MessageManager.UpdateMessage.
 */
using System.Collections.Generic;
using UnityEngine;
using com.fennerel.Messages;
using cn.bmob.api;
using cn.bmob.extend;
using cn.bmob.io;

/// <summary>
/// 后台服务的入口。服务挂在自己创建的 BmobUnity 物体上；切换场景销毁了它时，换一个新的服务
/// （新的消息管理器），离开的场景的监听者不会留下。
/// </summary>
public class ServiceManager
{
    static ServiceManager instance;

    BmobService service;

    public static ServiceManager GetInsctance()
    {
        if (instance == null)
        {
            instance = new ServiceManager();
        }
        return instance;
    }

    public BmobService GetService()
    {
        if (service == null || !service.IsAlive())
        {
            service = new BmobService();
        }
        return service;
    }
}

/// <summary>
/// Bmob 后台：查询和写入的结果以消息（data 为 ServiceData）从 MessageManager 发出。
/// </summary>
public class BmobService
{
    public MessageManager MessageManager = new MessageManager();

    BmobUnity bmobUnity;

    public BmobService()
    {
        bmobUnity = new GameObject("BmobUnity").AddComponent<BmobUnity>();
    }

    public bool IsAlive()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so after
        // a scene change this gives false and GetService builds a fresh service with an empty
        // MessageManager.
        return bmobUnity != null;
    }

    void Send(string type, object data)
    {
        Message msg = Message_Pool.GetMessage();
        msg.type = type;
        msg.data = new ServiceData { data = data };
        MessageManager.Dispatcher(msg);
    }

    /// <summary>
    /// 查询一张表；出错只记日志。
    /// </summary>
    void Find<T>(string table, BmobQuery query, System.Action<List<T>> done) where T : BmobTable
    {
        bmobUnity.Find<T>(table, query, (resp, exception) =>
        {
            if (exception != null)
            {
                Debug.LogError("查询" + table + "失败：" + exception.Message);
                return;
            }
            done(resp.results);
        });
    }

    static BmobQuery Where(string key, object value)
    {
        return new BmobQuery().WhereEqualTo(key, value);
    }

    /// <summary>
    /// 给一行的数字列加值，成功后执行 done。
    /// </summary>
    void Increase(string objectId, Dictionary<string, object> values, System.Action done)
    {
        bmobUnity.Update("Player", objectId, values, (resp, exception) =>
        {
            if (exception != null)
            {
                Debug.LogError("更新玩家失败：" + exception.Message);
                return;
            }
            done();
        });
    }

    public void QueryPropsValue()
    {
        Find<PropsServerData>("Props", Where("isDrop", true), list => Send("GETPROPSVALUE", list));
    }

    public void QueryParameterValue()
    {
        Find<ParameterData>("Parameter", new BmobQuery(), list => Send("GETPARAMETER", list));
    }

    public void QuerySkinData()
    {
        Find<SkinData>("Skin", new BmobQuery(), list => Send("GETSKIN", list));
    }

    public void QueryVersion()
    {
        // Only the first row is sent; with no rows, the ServiceData still arrives but its data is
        // null.
        Find<ServerVersionData>("Version", new BmobQuery(), list => Send("GETVERSION", list.Count > 0 ? list[0] : null));
    }

    public void QuerySystemMessageData()
    {
        Find<SystemMessageData>("SystemMessage", new BmobQuery(), list => Send("GETSYSTEMMESSAGE", list));
    }

    /// <summary>
    /// 本机（设备号）的玩家。
    /// </summary>
    public void QueryPlayerByIdData()
    {
        // InsertPlayerData stores the same device identifier, so once a player is created on this
        // device, this query finds that row.
        Find<PlayerData>("Player", Where("deviceId", SystemInfo.deviceUniqueIdentifier), list => Send("GETPLAYER", list));
    }

    public void QueryPlayerByNameData(string playerName)
    {
        Find<PlayerData>("Player", Where("playerName", playerName), list => Send("GETPLAYERBYNAME", list));
    }

    /// <summary>
    /// 新建本机玩家，成功后成为 ServiceDataManager.playerData。
    /// </summary>
    public void InsertPlayerData(string playerName)
    {
        PlayerData player = new PlayerData { playerName = playerName, deviceId = SystemInfo.deviceUniqueIdentifier, gold = 0, currSkinNo = "0", Remark = "" };
        bmobUnity.Create("Player", player, (resp, exception) =>
        {
            if (exception != null)
            {
                Debug.LogError("新建玩家失败：" + exception.Message);
                return;
            }
            // The create answer carries only objectId and createdAt, so they are copied into the
            // local object before it becomes playerData; updatedAt takes createdAt because the row
            // is new.
            player.objectId = resp.objectId;
            player.createdAt = player.updatedAt = resp.createdAt;
            ServiceDataManager.playerData = player;
            Send("CREATEPLAYER", player);
        });
    }

    /// <summary>
    /// 一局结束：加金币、击杀数、胜场数（win 为 0 或 1）。
    /// </summary>
    public void UpdatePlayerResultData(int gold, int kills, int win)
    {
        // Needs ServiceDataManager.playerData to be set first; with null, reading objectId throws
        // NullReferenceException before any request is made.
        PlayerData player = ServiceDataManager.playerData;
        // BmobIncrement asks the cloud to add to the stored number instead of overwriting it; for
        // example, a stored gold of 100 and gold = 25 give 125.
        Dictionary<string, object> values = new Dictionary<string, object>
        {
            { "gold", new BmobIncrement(gold) }, { "killCount", new BmobIncrement(kills) }, { "winCount", new BmobIncrement(win) }
        };
        // The local counters change only after the cloud confirms, and by the same amounts, so the
        // local copy keeps to the stored one. Player was captured when the request was made, so
        // the answer updates that object even if playerData is replaced first.
        Increase(player.objectId, values, () =>
        {
            player.gold += gold;
            player.killCount += kills;
            player.winCount += win;
            Send("REFRESHGOLD", player);
        });
    }

    /// <summary>
    /// 该名字的玩家参加了一局：游戏次数加一。
    /// </summary>
    public void UpdatePlayCountNameData(string nickName)
    {
        // Every row with this name gets its own increment. If no row matches, nothing happens; if
        // names repeat, each matching row is raised by one.
        Find<PlayerData>("Player", Where("playerName", nickName), list =>
        {
            foreach (PlayerData found in list)
            {
                Increase(found.objectId, new Dictionary<string, object> { { "playCount", new BmobIncrement(1) } }, () =>
                {
                    // Unlike UpdatePlayerResultData, this reads playerData when the answer
                    // arrives, and it counts locally only when the incremented row is the local
                    // player's.
                    PlayerData player = ServiceDataManager.playerData;
                    if (player != null && player.objectId == found.objectId)
                    {
                        player.playCount++;
                    }
                });
            }
        });
    }
}
