// Stand-in for Photon PUN classic (views and behaviours): PhotonView, Photon.MonoBehaviour/PunBehaviour, streams, RPC attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get
            {
                var v = GetComponent<PhotonView>();
                return v != null ? v : GetComponentInParent<PhotonView>();
            }
        }
    }

    // PUN's callbacks, called by name on every MonoBehaviour (these defaults do nothing).
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    public int ownerId;
    [SerializeField] int viewIdField;
    List<Component> observed;
    internal NetObj rec;

    public int viewID
    {
        get => viewIdField;
        set
        {
            PhotonNetwork.Unregister(this);
            viewIdField = value;
            PhotonNetwork.Register(this);
        }
    }

    // Unless set, the IPunObservable components of this GameObject.
    public List<Component> ObservedComponents
    {
        // PUN classic serializes only the components listed in this field. Falling back to a
        // search for IPunObservable components is this stub's own behaviour.
        get => observed != null && observed.Count > 0 ? observed
            : GetComponents<UnityEngine.MonoBehaviour>().Where(c => c is IPunObservable).Cast<Component>().ToList();
        set => observed = value;
    }

    public bool isSceneView => viewID / 1000 == 0;
    public PhotonPlayer owner => PhotonPlayer.Find(ownerId);

    // Own views, and as master those whose owner is gone or inactive (scene views too).
    public bool isMine
    {
        get
        {
            var o = owner;
            return ownerId == PhotonNetwork.player.ID || ((o == null || o.IsInactive) && PhotonNetwork.isMasterClient);
        }
    }

    public static PhotonView Find(int viewID) => PhotonNetwork.Find(viewID);

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) =>
        PhotonNetwork.Rpc(this, methodName, target, null, parameters);

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) =>
        PhotonNetwork.Rpc(this, methodName, null, targetPlayer, parameters);

    void Awake() => PhotonNetwork.Register(this);

    void OnDestroy() => PhotonNetwork.Unregister(this);
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    internal PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view)
    {
        this.sender = sender;
        this.timestamp = timestamp;
        photonView = view;
    }
}

public class PhotonStream
{
    internal readonly List<object> data;
    int next;

    public bool isWriting { get; }
    public int Count => data.Count;

    internal PhotonStream(bool write, object[] values)
    {
        isWriting = write;
        data = new List<object>(values ?? new object[0]);
    }

    public void SendNext(object obj)
    {
        if (isWriting) data.Add(obj);
        else Debug.LogError("Error: you cannot write/send to a stream that's not being written to!");
    }

    public object ReceiveNext()
    {
        if (isWriting)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        return next < data.Count ? data[next++] : null;
    }
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    void Destroy(GameObject gameObject);
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

// The owner's transform goes to the peers with each serialization (with the speed set here for their extrapolation);
// Peer.Move places remote copies.
public class PhotonTransformView : Photon.MonoBehaviour
{
    internal Vector3 speed;

    /// <summary>
    /// turnSpeed is ignored here. PUN's PhotonTransformView also uses it to extrapolate rotation on
    /// remote copies.
    /// </summary>
    public void SetSynchronizedValues(Vector3 speed, float turnSpeed) => this.speed = speed;
}

public static class GameObjectExtensions
{
    public static PhotonView GetPhotonView(this GameObject go) => go.GetComponent<PhotonView>();
}
