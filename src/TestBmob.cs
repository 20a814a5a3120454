/*
 * Exercises a Bmob backend from a scene object. Start routes Bmob logging to print at error level,
 * takes the BmobUnity component on the same object, and queries the Props table for rows whose
 * isDrop is true. An on-screen button calls the MyTest cloud endpoint and prints its reply.
 */
using System.Collections;
using System.Collections.Generic;
using cn.bmob.io;
using UnityEngine;
using cn.bmob.api;
using cn.bmob.http;
using cn.bmob.tools;
using cn.bmob.response;
using cn.bmob.exception;
using cn.bmob.extend;
//我的服务器测试
public class TestBmob : MonoBehaviour
{
    /// <summary>
    /// This field is static and assigned only in Start, so TestFun works only after some instance's
    /// Start has run.
    /// </summary>
    private static BmobUnity bmobUnity;

    private List<PlayerData> PlayerDataList;
    void Start()
    {



        BmobDebug.Register(print);//添加日志
        BmobDebug.level = BmobDebug.Level.ERROR;//设置等级为错误 
                                                //绑定bmobUnity组件
        bmobUnity = gameObject.GetComponent<BmobUnity>();

        BmobQuery propsBmobQuery = new BmobQuery();
        propsBmobQuery.WhereEqualTo("isDrop", true);
        bmobUnity.Find<PropsServerData>("Props", propsBmobQuery, (resp, exception) =>
        {
            // On failure the callback prints the reason and returns before reading resp.
            if (exception != null)
            {
                print("查询失败, 失败原因为： " + exception.Message);
                return;
            }
            List<PropsServerData> list = resp.results;
            foreach (PropsServerData data in list)
            {
            }

        });
    }


    //cloudcode
    public static void TestFun()
    {

        bmobUnity.Endpoint<Hashtable>("MyTest", (resp, exception) =>
        {
            if (exception != null)
            {
                print("调用失败, 失败原因为： " + exception.Message);
                return;
            }
            print("返回对象为： " + resp);
        });


    }

    void OnGUI()
    {

        if (GUI.Button(new Rect(0, 0, 100, 100), "云逻辑"))
        {
            TestFun();
        }

    }
}
