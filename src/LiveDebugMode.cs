/*
 * Exposes a static debug switch through GetDebug, alongside a second static flag.
 */
using UnityEngine;

public class LiveDebugMode
{
    public static bool IsDebug = false;

    public static bool GetDebug()
    {


        return IsDebug;
         

      

    }

    //验证版本
    public static bool oneWayIsInit = false;

}
