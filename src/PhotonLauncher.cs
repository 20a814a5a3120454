/*
 * Turns PUN callbacks into messages on messageManager, which LauncherLogic listens to, using the
 * same name for most of them. The joining player and the random-join failure code and message
 * travel as message data. Both connection failure and failure to connect are sent as
 * OnFailedToConnectToPhoton.
 */
using UnityEngine;
using com.fennerel.Messages;

public class PhotonLauncher : Photon.PunBehaviour
{
    /// <summary>
    /// Must be assigned before any Photon callback runs; if it is null, the first dispatch throws
    /// NullReferenceException.
    /// </summary>
    public MessageManager messageManager;

    public override void OnConnectedToMaster()
    {
        messageManager.Dispatcher("OnConnectedToMaster");  
    }

    public override void OnConnectedToPhoton()
    {
        messageManager.Dispatcher("OnConnectedToPhoton");  
    }

    public override void OnJoinedLobby()
    {
        messageManager.Dispatcher("OnJoinedLobby");        
    }

    public override void OnJoinedRoom()
    {
        messageManager.Dispatcher("OnJoinedRoom");       
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer other)
    {
        com.fennerel.Messages.Message msg = Message_Pool.GetMessage();
        msg.data = other;
        msg.type = "OnPhotonPlayerConnected";
        messageManager.Dispatcher(msg);   
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        com.fennerel.Messages.Message msg = Message_Pool.GetMessage();
        msg.data = codeAndMsg;
        msg.type = "OnPhotonRandomJoinFailed";
        messageManager.Dispatcher(msg);   
    }

    public override void OnDisconnectedFromPhoton()
    {
        messageManager.Dispatcher("OnDisconnectedFromPhoton");  
    }

    public override void OnLeftRoom()
    {
        messageManager.Dispatcher("OnLeftRoom"); 
    }

    public override void OnConnectionFail(DisconnectCause cause)
    {
        base.OnConnectionFail(cause);
        messageManager.Dispatcher("OnFailedToConnectToPhoton");
    }
    
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        base.OnFailedToConnectToPhoton(cause);
        messageManager.Dispatcher("OnFailedToConnectToPhoton");
    }

    /// <summary>
    /// Only calls the base, so a failed direct join sends no message.
    /// </summary>
    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        base.OnPhotonJoinRoomFailed(codeAndMsg);
    }

    void Update()
    {

    }
}
