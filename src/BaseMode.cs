/*
 * Shared rules for a match mode: spawn points gathered from a parent, spawning the local player at
 * a random one, a per-frame score sync and gold payout. Subclasses override only what differs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对局模式基类：出生点、创建本地玩家、每帧的模式逻辑和金币结算。
/// </summary>
public abstract class BaseMode
{
    protected List<Transform> createPlayerPoints = new List<Transform>();

    /// <summary>
    /// 记下出生点父物体下的所有子物体作为出生点。
    /// </summary>
    public virtual void InitMode(Transform createPlayerParent)
    {
        // Cleared first so calling InitMode again doesn't add duplicate points.
        createPlayerPoints.Clear();
        foreach (Transform point in createPlayerParent)
        {
            createPlayerPoints.Add(point);
        }
    }

    /// <summary>
    /// 在随机出生点创建本地玩家（经由 PhotonNetwork 和预制体池）。
    /// </summary>
    public virtual GameObject CreatePlayer()
    {
        // The integer Random.Range excludes its upper bound, so the index stays within 0..Count-1;
        // InitMode must have found at least one point or this indexing throws.
        Transform point = createPlayerPoints[Random.Range(0, createPlayerPoints.Count)];
        return PhotonNetwork.Instantiate("Net_Player/LivePlayer", point.position, point.rotation, 0);
    }

    /// <summary>
    /// 本地玩家的分数（排行榜读取）跟随击杀数。
    /// </summary>
    public virtual void UpdateMode()
    {
        int kills = LiveGameManager.Instance.playerKillCount;
        // Only writes when the score differs, so it isn't set again every frame.
        if (PhotonNetwork.inRoom && PhotonNetwork.player.GetScore() != kills)
        {
            PhotonNetwork.player.SetScore(kills);
        }
    }

    /// <summary>
    /// 结算金币：基础 LIVE_GOLD_MIN，每个击杀再加 LIVE_GOLD_MIN，前三名另有奖励。
    /// </summary>
    public virtual int CalcResult(int kills, int liveCount)
    {
        Dictionary<string, int> p = ServiceDataManager.parameterDic;
        // For example, with LIVE_GOLD_MIN 10 and 3 kills the base is 40; a liveCount outside 1 to
        // 3 adds no placement bonus.
        int result = p["LIVE_GOLD_MIN"] * (1 + kills);
        if (liveCount == 1)
        {
            result += p["LIVE_GOLD_FIR"];
        }
        else if (liveCount == 2)
        {
            result += p["LIVE_GOLD_SEC"];
        }
        else if (liveCount == 3)
        {
            result += p["LIVE_GOLD_THI"];
        }
        return result;
    }
}

/// <summary>
/// 生存模式：基类的规则。
/// </summary>
public class LiveLiveMode : BaseMode
{
}

/// <summary>
/// 计时模式：基类的规则。
/// </summary>
public class LiveTimeMode : BaseMode
{
}

/// <summary>
/// 团队模式：按玩家编号奇偶分红蓝两队（LiveWeaponCheck 只计不同队伍之间的命中），再创建玩家。
/// </summary>
public class LiveTeamMode : BaseMode
{
    public override GameObject CreatePlayer()
    {
        // Team is set before spawning: ID 4 goes red, ID 7 goes blue.
        PhotonNetwork.player.SetTeam(PhotonNetwork.player.ID % 2 == 0 ? PunTeams.Team.red : PunTeams.Team.blue);
        return base.CreatePlayer();
    }
}
