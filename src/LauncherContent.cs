using UnityEngine;
using com.fennerel.Messages;

/// <summary>
/// 主界面的组装：找到场景里的视图，启动逻辑层，挂上 Photon 回调转发；每帧投递各个消息队列。
/// </summary>
public class LauncherContent
{
    LauncherView launcherView;

    LauncherLogic launcherLogic;

    public LauncherContent()
    {
        launcherView = Object.FindObjectOfType<LauncherView>();
        launcherView.Init();

        launcherLogic = new LauncherLogic();
        launcherLogic.Start(launcherView);

        //Photon 回调转成逻辑层的消息
        PhotonLauncher photonLauncher = launcherView.gameObject.AddComponent<PhotonLauncher>();
        photonLauncher.messageManager = launcherLogic.messageManager;
    }

    public void UpdateMessage()
    {
        launcherView.messageManager.UpdateMessage();
        launcherLogic.messageManager.UpdateMessage();
        ServiceManager.GetInsctance().GetService().MessageManager.UpdateMessage();
    }
}
