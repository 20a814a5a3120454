/*
 * Launcher menu that keeps the chosen server and arena mode in static fields, so they outlive this
 * component. Each Start rebuilds the region list and copies the stored choices back into the
 * dropdowns.
 */
using UnityEngine;
using System.Collections.Generic ;
using UnityEngine.UI;

public class LiveLauncherUI : MonoBehaviour
{
    public Dropdown dropServer;
    /// <summary>
    /// 竞技场模式选择
    /// </summary>
    public Dropdown dropMode;

    public static int selectServerValue = 4;

    public static List<LiveServer>  liveServerList;

    public static int selectModeValue = 0;

    void Start()
    {
        //定义线服
        liveServerList = new List<LiveServer>();

        // The order of these Add calls fixes each region's index in the list, 0 through 4.
        liveServerList.Add(new LiveServer("ns-cn.exitgames.com", CloudRegionCode.cn));
        liveServerList.Add(new LiveServer("ns.exitgames.com", CloudRegionCode.asia));
        liveServerList.Add(new LiveServer("ns.exitgames.com", CloudRegionCode.jp));
        liveServerList.Add(new LiveServer("ns.exitgames.com", CloudRegionCode.us));

        liveServerList.Add(new LiveServer("ns.exitgames.com", CloudRegionCode.none));
        // If OnServerValueChanged is bound to this dropdown, it finds the stored value equal to
        // the new one and does not disconnect.
        dropServer.value = selectServerValue;
        dropMode.value = selectModeValue;
    }

    public void OnServerValueChanged()
    {
        // This check runs before the assignment below, so reselecting the current server keeps the
        // Photon connection open.
        if (PhotonNetwork.connected && selectServerValue != dropServer.value)
        {
            PhotonNetwork.Disconnect();
        }
        selectServerValue = dropServer.value;
    }

    public void OnModeValueChanged()
    {
        selectModeValue = dropMode.value;//修改房间模式
    }
}
