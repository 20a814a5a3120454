using UnityEngine;
using System.Collections;

/// <summary>
/// Non-master clients probe the master every 2 s. If no reply comes within 0.7 s, the client with
/// the lowest published ping, other than the master, takes the master role.
/// </summary>
public class TestMasterControl : Photon.PunBehaviour
{

    float timeInterval;
    float timeIntervalMax = 2;

    float valueMasterChange;
    float valueLocal;

    private int pingMax = 90;

    void Start()
    {

    }

    float setPingTimeInterval;
    float setPingTimeIntervalMax = 2;

    void Update()
    {
        if (PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient)
        {
            timeInterval -= Time.deltaTime;
            if (timeInterval < 0)
            {
                timeInterval = timeIntervalMax;

                photonView.RPC("MasterMessage", PhotonTargets.MasterClient, PhotonNetwork.player);
                StartCoroutine(CheckValue());
            }
        }

        setPingTimeInterval -= Time.deltaTime;
        if (setPingTimeInterval < 0)
        {
            setPingTimeInterval = setPingTimeIntervalMax;
            // Each client publishes its ping every 2 s so that every client compares the same
            // values in GetPingMinPlayer.
            PhotonNetwork.player.SetCustomPing(PhotonNetwork.GetPing());
        }

    }

    IEnumerator CheckValue()
    {
        yield return new WaitForSeconds(0.7f);
        // An unchanged counter means no AddValue reply arrived in the 0.7 s window.
        if (valueMasterChange - valueLocal == 0)//一致，则证明无消息回执
        {
            if (PhotonNetwork.GetPing() < pingMax)
            {
                PhotonPlayer player = GetPingMinPlayer();//获取信号最好的客户端值
                // Every client picks from the same shared pings, so only the chosen one claims
                // master. A local ping of 90 or more prevents claiming at all.
                if (player == PhotonNetwork.player)//为自己，转变为主机
                {
                    PhotonNetwork.SetMasterClient(player);
                }
            }
        }
        else//已收到回执
        {
            valueLocal = valueMasterChange;
        }
    }

    /// <summary>
    /// 获取最好网络客户端
    /// </summary>
    /// <returns></returns>
    private PhotonPlayer GetPingMinPlayer()
    {
        PhotonPlayer player = null;
        // Players reporting 500 or more are never chosen, nor is the unanswering master. If none
        // qualifies, the result is null.
        int ping = 500;
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if (!PhotonNetwork.playerList[i].IsMasterClient && PhotonNetwork.playerList[i].GetCustomPing() < ping)
            {
                player = PhotonNetwork.playerList[i];
                ping = PhotonNetwork.playerList[i].GetCustomPing();
            }
        }
        return player;
    }

    /// <summary>
    /// 发送状态给主客户端
    /// </summary>
    /// <param name="player"></param>
    [PunRPC]
    public void MasterMessage(PhotonPlayer player)
    {
        photonView.RPC("AddValue", player);
    }

    /// <summary>
    /// 客户端收到信号，回执消息
    /// </summary>
    [PunRPC]
    public void AddValue()
    {
        valueMasterChange++;
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        base.OnMasterClientSwitched(newMasterClient);
        Debug.Log("切换主机" + newMasterClient.NickName);
    }
}
