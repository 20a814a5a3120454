/*
 * Wires up the launcher screen when constructed. A LauncherView must exist in the scene. The
 * launcher logic is then started on it, and Photon callbacks are routed into the logic's queue.
 * UpdateMessage must be called every frame to pump each queue.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using com.fennerel.Messages;

/// <summary>
/// 主界面的组装：找到场景里的视图，启动逻辑层，挂上 Photon 回调转发；每帧投递各个消息队列。
/// </summary>
public class LauncherContent
{
    LauncherView launcherView;

    LauncherLogic launcherLogic;

    //快速加入进来的场景：回到大厅后自动开始匹配
    bool fastMatching;

    public LauncherContent()
    {
        launcherView = Object.FindObjectOfType<LauncherView>();
        launcherView.Init();

        launcherLogic = new LauncherLogic();
        launcherLogic.Start(launcherView);

        //Photon 回调转成逻辑层的消息
        PhotonLauncher photonLauncher = launcherView.gameObject.AddComponent<PhotonLauncher>();
        photonLauncher.messageManager = launcherLogic.messageManager;

        // Only the LauncherFast scene starts matching automatically.
        fastMatching = SceneManager.GetActiveScene().name == "LauncherFast";
    }

    public void UpdateMessage()
    {
        //先于排队的 OnJoinedLobby 投递，匹配会清掉重连标记，不再弹出重新加入的提示
        if (fastMatching && PhotonNetwork.insideLobby)
        {
            fastMatching = false;
            // Queued on the view before its queue is pumped just below, so it is handled in this
            // same frame.
            launcherView.messageManager.Dispatcher(LauncherLogic.MATCHING);
        }
        launcherView.messageManager.UpdateMessage();
        launcherLogic.messageManager.UpdateMessage();
        ServiceManager.GetInsctance().GetService().MessageManager.UpdateMessage();
    }
}
