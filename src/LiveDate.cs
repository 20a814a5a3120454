/*
 * Holds game-tuning constants and small helpers for the local clock. GetNowTime writes the same
 * "yyyy-MM-dd HH:mm:ss" pattern that BiJiao parses, and BiJiao reports whether such a stamp is
 * less than 14 seconds old.
 */
using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Because these values are const, they are copied into every caller at compile time, so changing
/// one needs the callers rebuilt.
/// </summary>
public class LiveConfig {
    public const int LIVE_MAX_MATCHINGWAITTIME = 10;    //满足开始游戏等待时间
    public const int LIVE_MAX_PLAYER = 20;         //加入房间人数上限

    public const float LIVE_REFRESH_PROPS_TIME = 0.5f; //掉落道具服务器道具池刷新时间
    public const int LIVE_PROPS_COUNT = 40;        //掉落道具上限
    public const float LIVE_STRENGTH_VALUE = 0.08f;    //道具吸收威力值
    public const float LIVE_HEALTH_VALUE = 0.00f;  //道具HP吸收值
    public const float LIVE_DEFAULT_MOVESPEED = 4;//玩家默认速度
    public const float LIVE_MOVESPEED_PROPS_VALUE = 0.05f; //玩家加速遥感值
    public const float LIVE_MOVESPEED_PROPS_VALUE_MAX = 1.8f; //玩家加速MAX遥感值
    public const float LIVE_MOVESPEED_STRENGTH_VALUE = 0.3f; //玩家加速威力值
    public const float LIVE_MOVESPEED_STRENGTH_VALUE_MAX = 0.3f; //玩家加速MAX威力值
    public const int LIVE_WEAPONS_COUNT = 25;      //锤子上限
    public const float LIVE_RIGHT_JOYSTICK_MOVE_MIN = 0.2f;  //动作显示值基准值(攻击)
    public const float LIVE_PROPS_Y_VALUE = 0.5f;  //地掉落道具平移Y上位置

    public const int LIVE_PLAYER_FIELDHEIGH = 18;  //玩家视野高度
    public const int LIVE_PLAYER_FIELDRADIUS = 8;  //玩家视野半径
    public const int LIVE_PLAYER_FIELDANGLE = 100; //玩家视野角度 视野范围超过半数以上 90+
}

public class LiveDate {

    public static void StringToTime(string dateString) {

    }

    //获取现在年月日
    public static string GetNowDate() {
        return string.Format("{0:yyyy-MM-dd}", DateTime.Now);
    }
    //获得现在年月日+时间
    public static string GetNowTime() {
        return string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);

    }


    //时时比较当前时间
    public static bool BiJiao(string timeString) {
        bool isInTime = false;
        // Only the empty string short-circuits to false. Any other text goes to ParseExact, which
        // throws on null or on text that does not match the pattern.
        if (timeString != string.Empty) {
            DateTime now = DateTime.Now;
            DateTime stamp = DateTime.ParseExact(timeString, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
            //实效时间
            DateTime expiryTime = stamp.AddSeconds(14);

            // The comparison is strict: for a stamp S the result is true up to, but not at, S plus
            // 14 seconds, where Compare returns 0.
            isInTime = DateTime.Compare(now, expiryTime) < 0;
        }

        return isInTime;
    }



}
