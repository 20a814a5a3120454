// Stand-in for Photon PUN classic (client API): PhotonNetwork, matchmaking, instantiation, RPCs, serialization.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting }

/// <summary>
/// This enum has no eu region and begins at us, so its numeric values do not line up with PUN's
/// CloudRegionCode, where eu comes first.
/// </summary>
public enum CloudRegionCode { us, asia, jp, none, cn }

/// <summary>
/// Only two of PUN's DisconnectCause members are declared here.
/// </summary>
public enum DisconnectCause { ExceptionOnConnect = 1023, DisconnectByClientTimeout = 1040 }

/// <summary>
/// PUN's AllViaServer and AllBufferedViaServer targets are missing here.
/// </summary>
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public static class NetworkingPeer
{
    public static string NameServerHost;
}

public static class SceneManagerHelper
{
    public static string ActiveSceneName => SceneManager.GetActiveScene().name;
}

/// <summary>
/// TypedLobby has no members here, unlike PUN's, which carries a lobby name and type; CreateRoom
/// ignores it, so every room sits in one lobby.
/// </summary>
public class TypedLobby
{
}

/// <summary>
/// These options lack CleanupCacheOnLeave, PublishUserId and PUN's other settings. A player who
/// leaves for good always takes its objects and buffered RPCs with it. PUN does that only while
/// CleanupCacheOnLeave keeps its default of true.
/// </summary>
public class RoomOptions
{
    public bool IsOpen = true, IsVisible = true;
    public byte MaxPlayers;
    public int PlayerTtl;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var v) ? v : null;
            set => base[key] = value;
        }
    }
}

public static class PhotonNetwork
{
    public static int sendRate, sendRateOnSerialize;
    public static bool autoJoinLobby, automaticallySyncScene;
    public static float BackgroundTimeout;
    public static IPunPrefabPool PrefabPool;
    public static ConnectionState connectionState { get; private set; }
    public static PhotonPlayer player { get; private set; }
    public static Room room { get; private set; }
    public static bool insideLobby { get; private set; }
    public static bool connected => connectionState == ConnectionState.Connected;
    public static bool inRoom => room != null;
    public static bool isMasterClient => room != null && room.masterId == player.ID;
    /// <summary>
    /// Local Time.time stands in for PUN's server timestamp, which all clients in a room share. The
    /// times in PhotonMessageInfo come from it as well.
    /// </summary>
    public static double time => Time.time;
    public static string playerName { get => player.NickName; set => player.NickName = value; }
    public static PhotonPlayer[] playerList =>
        room == null ? new[] { player } : room.players.Where(p => !p.IsInactive).OrderBy(p => p.ID).ToArray();

    /// <summary>
    /// The fixed value set on PhotonCloud.Ping is returned, where PUN measures the round trip to
    /// the server.
    /// </summary>
    public static int GetPing() => PhotonCloud.Ping;

    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static readonly Dictionary<Type, MethodInfo[]> rpcMethods = new Dictionary<Type, MethodInfo[]>();
    static string lastRoom;
    // Between leaving a room and being back on the master server no room operation is possible.
    static bool leaving;
    static int session, viewSub;
    static float lastTick;

    // A destroyed pool (its scene unloaded) counts as none.
    static IPunPrefabPool Pool => PrefabPool is Object o && !o ? null : PrefabPool;

    internal static void Reset()
    {
        sendRate = 20;
        sendRateOnSerialize = 10;
        autoJoinLobby = true;
        automaticallySyncScene = false;
        BackgroundTimeout = 60;
        PrefabPool = null;
        NetworkingPeer.NameServerHost = "ns.exitgames.com";
        connectionState = ConnectionState.Disconnected;
        player = new PhotonPlayer(true, -1, "");
        room = null;
        insideLobby = false;
        lastRoom = null;
        leaving = false;
        session++;
        viewSub = 0;
        lastTick = float.NegativeInfinity;
        views.Clear();
        rpcMethods.Clear();
    }

    // The server's answer on a later frame; dropped if the connection was reset meanwhile.
    static void Answer(Action a)
    {
        int s = session;
        PhotonCloud.Post(() => { if (s == session) a(); });
    }

    static bool RoomOp(Action a)
    {
        if (!connected || room != null || leaving)
        {
            Debug.LogError("Operation not possible now: connected=" + connected + ", inRoom=" + inRoom + ", leaving=" + leaving);
            return false;
        }
        if (PhotonCloud.Answering) Answer(a);
        return true;
    }

    static void Failed(string callback, short code, string msg) =>
        Engine.SendToAll(callback, new object[] { new object[] { code, msg } });

    /// <summary>
    /// Only the address matters here: it must equal PhotonCloud.Address, or the next frame reports
    /// ExceptionOnConnect. Port, appID and gameVersion are ignored, while PUN uses them to reach
    /// the server and pick the application and version.
    /// </summary>
    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion)
    {
        if (connectionState != ConnectionState.Disconnected)
        {
            Debug.LogWarning("ConnectToMaster() failed. Can only connect while in state 'Disconnected'. Current state: " + connectionState);
            return false;
        }
        connectionState = ConnectionState.Connecting;
        Answer(() =>
        {
            if (masterServerAddress != PhotonCloud.Address)
            {
                connectionState = ConnectionState.Disconnected;
                Engine.SendToAll("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                return;
            }
            connectionState = ConnectionState.Connected;
            Engine.SendToAll("OnConnectedToPhoton");
            ToLobby();
        });
        return true;
    }

    static void ToLobby() => Answer(() =>
    {
        leaving = false;
        if (!autoJoinLobby)
        {
            Engine.SendToAll("OnConnectedToMaster");
            return;
        }
        insideLobby = true;
        Engine.SendToAll("OnJoinedLobby");
    });

    public static void Disconnect()
    {
        if (connectionState == ConnectionState.Disconnected) return;
        session++;
        var r = Quit();
        lastRoom = null;
        connectionState = ConnectionState.Disconnecting;
        Answer(() =>
        {
            connectionState = ConnectionState.Disconnected;
            if (r != null) Gone();
            PhotonCloud.Callback("OnDisconnectedFromPhoton");
        });
    }

    internal static void Lost()
    {
        if (connectionState == ConnectionState.Disconnected) return;
        session++;
        var r = Quit();
        connectionState = ConnectionState.Disconnected;
        Answer(() =>
        {
            PhotonCloud.Callback("OnConnectionFail", DisconnectCause.DisconnectByClientTimeout);
            if (r != null) Gone();
            PhotonCloud.Callback("OnDisconnectedFromPhoton");
        });
    }

    // This client leaves its room on the server and gets a fresh local player.
    static Room Quit()
    {
        var r = room;
        insideLobby = false;
        if (r == null) return null;
        PhotonCloud.Leave(r, player, r.PlayerTtl > 0);
        var old = player;
        player = new PhotonPlayer(true, -1, old.NickName);
        foreach (var kv in old.CustomProperties) player.CustomProperties[kv.Key] = kv.Value;
        room = null;
        return r;
    }

    // Local side of leaving a room: the networked objects go, then OnLeftRoom.
    static void Gone()
    {
        PhotonCloud.Then(() =>
        {
            foreach (var o in views.Values.Where(v => v != null && v.rec != null).Select(v => v.rec).Distinct().ToList()) RemoveLocal(o);
        });
        PhotonCloud.Callback("OnLeftRoom");
    }

    /// <summary>
    /// There is no becomeInactive argument here. The local player stays inactive in the room
    /// whenever its PlayerTtl is above zero, as with PUN's default of true.
    /// </summary>
    public static bool LeaveRoom()
    {
        if (room == null)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
            return false;
        }
        Quit();
        lastRoom = null;
        leaving = true;
        Answer(() =>
        {
            Gone();
            PhotonCloud.Then(ToLobby);
        });
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) => RoomOp(() =>
    {
        // A room that still holds this client as inactive is one to rejoin, not to join again as a new player.
        var r = PhotonCloud.Rooms.FirstOrDefault(x => x.IsOpen && x.IsVisible && !x.Full && Slot(x.Name) == null
            && (expectedMaxPlayers == 0 || x.MaxPlayers == expectedMaxPlayers)
            && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(kv => x.lobbyProps.Contains(kv.Key) && Equals(x.CustomProperties[kv.Key], kv.Value))));
        if (r != null) Enter(r, null, false);
        else Failed("OnPhotonRandomJoinFailed", 32760, "No match found");
    });

    /// <summary>
    /// typedLobby is ignored here, unlike in PUN, which lists the room in that lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) => RoomOp(() =>
    {
        var name = roomName ?? Guid.NewGuid().ToString();
        if (PhotonCloud.Find(name) != null)
        {
            Failed("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist.");
            return;
        }
        var r = new Room(name, roomOptions ?? new RoomOptions());
        PhotonCloud.Rooms.Add(r);
        Enter(r, null, true);
    });

    static PhotonPlayer Slot(string roomName) => PhotonCloud.Find(roomName)?.players.FirstOrDefault(p => p.IsLocal && p.IsInactive);

    public static bool ReJoinRoom(string roomName) => RoomOp(() => Rejoin(roomName));

    // Back into this client's inactive actor of the room, or the join fails.
    static bool Rejoin(string roomName)
    {
        var slot = Slot(roomName);
        if (slot != null) Enter(slot.room, slot, false);
        else Failed("OnPhotonJoinRoomFailed", 32748, "Rejoin failed: no inactive actor of this client in " + roomName);
        return slot != null;
    }

    // Reconnects and rejoins the room this client lost its connection in.
    public static bool ReconnectAndRejoin()
    {
        if (connectionState != ConnectionState.Disconnected || lastRoom == null) return false;
        connectionState = ConnectionState.Connecting;
        var name = lastRoom;
        Answer(() =>
        {
            connectionState = ConnectionState.Connected;
            if (!Rejoin(name))
            {
                lastRoom = null;
                ToLobby();
            }
        });
        return true;
    }

    // This client is in room r now (a new actor, or its inactive one again), then the scene sync and the room's objects.
    static void Enter(Room r, PhotonPlayer slot, bool created)
    {
        if (slot == null)
        {
            player.ID = r.nextActor++;
            r.players.Add(player);
            viewSub = 0;
        }
        else
        {
            slot.IsInactive = false;
            slot.NickName = player.NickName;
            player = slot;
        }
        player.room = r;
        if (r.Master == null) r.masterId = player.ID;
        room = r;
        insideLobby = false;
        lastRoom = r.Name;
        if (created) PhotonCloud.Callback("OnCreatedRoom");
        PhotonCloud.Callback("OnJoinedRoom");
        PhotonCloud.Then(SyncScene);
        PhotonCloud.Then(() =>
        {
            if (room != r) return;
            foreach (var o in r.cache.ToList())
                if (!o.local) Spawn(o, null, null);
            foreach (var b in r.buffer.ToList())
            {
                var v = PhotonView.Find(b.view);
                if (v != null) PhotonCloud.Safe(() => Exec(v, b.method, b.args, r.Get(b.sender)));
            }
        });
    }

    internal static void SyncScene()
    {
        if (room != null && automaticallySyncScene && room.CustomProperties["curScn"] is string s && s != SceneManagerHelper.ActiveSceneName)
            SceneManager.LoadScene(s);
    }

    public static void LoadLevel(string levelName)
    {
        if (automaticallySyncScene && isMasterClient)
        {
            room.CustomProperties["curScn"] = levelName;
            PhotonCloud.SendToPeers(room, "Scene " + levelName);
        }
        SceneManager.LoadScene(levelName);
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        var r = room;
        var p = masterClientPlayer;
        if (r == null || p == null || p.room != r || p.IsInactive) return false;
        if (r.masterId == p.ID) return true;
        r.masterId = p.ID;
        PhotonCloud.SendToPeers(r, "Master " + p);
        Answer(() => { if (room == r) Engine.SendToAll("OnMasterClientSwitched", p); });
        return true;
    }

    /// <summary>
    /// group and data are ignored here. PUN sends the instantiation in that interest group and
    /// stores data as the new PhotonView's instantiationData.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null) =>
        Create(prefabName, position, rotation, false);

    /// <summary>
    /// As with Instantiate, group and data are dropped here, unlike in PUN.
    /// </summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) =>
        Create(prefabName, position, rotation, true);

    static GameObject Create(string prefab, Vector3 pos, Quaternion rot, bool scene)
    {
        var r = room;
        if (r == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefab + ". Client should be in a room. Current connectionState: " + connectionState);
            return null;
        }
        if (scene && !isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefab + ". Client is not MasterClient.");
            return null;
        }
        int actor = scene ? 0 : player.ID;
        var o = new NetObj { prefab = prefab, pos = pos, rot = rot, owner = actor, sender = player.ID };
        return Spawn(o, n => scene ? PhotonCloud.Alloc(r, 0, ref r.sceneSub, n) : PhotonCloud.Alloc(r, actor, ref viewSub, n), r);
    }

    // Makes the object through the PrefabPool (or Resources), its views get ids and owner before Awake runs.
    // With cacheIn the room caches it (and peers hear of it if this client made it).
    internal static GameObject Spawn(NetObj o, Func<int, int[]> alloc, Room cacheIn)
    {
        Engine.HoldAwake();
        try
        {
            var pool = Pool;
            var go = pool != null ? pool.Instantiate(o.prefab, o.pos, o.rot)
                : Resources.Load(o.prefab) is GameObject asset ? Object.Instantiate(asset, o.pos, o.rot) as GameObject : null;
            if (go == null)
            {
                Debug.LogError("Failed to Instantiate prefab: " + o.prefab + ". Verify the Prefab is in a Resources folder.");
                return null;
            }
            var vs = go.GetComponentsInChildren<PhotonView>(true);
            if (o.ids == null) o.ids = alloc(vs.Length);
            for (int i = 0; i < vs.Length && i < o.ids.Length; i++)
            {
                vs[i].ownerId = o.owner;
                vs[i].rec = o;
                vs[i].viewID = o.ids[i];
            }
            o.local = go;
            if (cacheIn != null)
            {
                cacheIn.cache.Add(o);
                if (o.sender == player.ID) PhotonCloud.SendToPeers(cacheIn, o.Line());
            }
            return go;
        }
        finally
        {
            Engine.ReleaseAwake();
        }
    }

    public static void Destroy(GameObject targetGo)
    {
        var v = targetGo != null ? targetGo.GetComponent<PhotonView>() : null;
        if (v == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
            return;
        }
        var r = room;
        var o = v.rec;
        if (r != null)
        {
            if (!v.isMine && !isMasterClient)
            {
                Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + v);
                return;
            }
            if (o != null && !o.local && !r.cache.Contains(o)) return;
            var ids = o != null ? o.ids : new[] { v.viewID };
            if (o != null) r.cache.Remove(o);
            r.buffer.RemoveAll(b => ids.Contains(b.view));
            PhotonCloud.SendToPeers(r, "Destroy view " + ids[0]);
        }
        if (o != null) RemoveLocal(o);
        else
        {
            Unregister(v);
            Object.Destroy(targetGo);
        }
    }

    internal static void RemoveLocal(NetObj o)
    {
        foreach (var id in o.ids)
            if (views.TryGetValue(id, out var v) && v.rec == o) views.Remove(id);
        var go = o.local;
        o.local = null;
        if (go == null) return;
        var root = go.GetComponent<PhotonView>();
        if (root != null && root.rec != o) return;
        if (Pool != null) Pool.Destroy(go);
        else Object.Destroy(go);
    }

    internal static void Register(PhotonView v)
    {
        if (v.viewID != 0) views[v.viewID] = v;
    }

    internal static void Unregister(PhotonView v)
    {
        if (views.TryGetValue(v.viewID, out var x) && ReferenceEquals(x, v)) views.Remove(v.viewID);
    }

    internal static PhotonView Find(int id)
    {
        if (!views.TryGetValue(id, out var v)) return null;
        if (v != null) return v;
        views.Remove(id);
        return null;
    }

    // target null: to one player.
    internal static void Rpc(PhotonView v, string method, PhotonTargets? target, PhotonPlayer to, object[] args)
    {
        var r = room;
        args = args ?? new object[0];
        if (r == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + method + "\" gets executed locally only, if at all.");
            return;
        }
        if (v.viewID == 0)
        {
            Debug.LogError("Illegal view ID:0 method: " + method + " GO:" + v.gameObject.name);
            return;
        }
        var line = PhotonCloud.RpcLine(v.viewID, method, args);
        var me = player;
        if (target == null)
        {
            if (to == null) Debug.LogError("RPC \"" + method + "\" has no target player.");
            else if (to == me) Exec(v, method, args, me);
            else if (to.peer != null && to.room == r && !to.IsInactive) to.peer.Received.Add(line);
            return;
        }
        if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered)
            r.buffer.Add(new BufRpc { view = v.viewID, method = method, args = args, sender = me.ID });
        if (target == PhotonTargets.MasterClient)
        {
            if (isMasterClient) Exec(v, method, args, me);
            else r.Master?.peer?.Received.Add(line);
            return;
        }
        PhotonCloud.SendToPeers(r, line);
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered) Exec(v, method, args, me);
    }

    // Calls the [PunRPC] methods of that name and argument count on the view's MonoBehaviours (also on inactive objects).
    internal static void Exec(PhotonView v, string method, object[] args, PhotonPlayer sender)
    {
        var info = new PhotonMessageInfo(sender, time, v);
        bool found = false;
        foreach (var mb in v.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (mb == null) continue;
            foreach (var m in RpcMethods(mb.GetType()))
            {
                if (m.Name != method) continue;
                var call = Bind(m.GetParameters(), args, info);
                if (call == null) continue;
                found = true;
                try { m.Invoke(mb, call); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                break;
            }
        }
        if (!found)
            Debug.LogError("PhotonView with ID " + v.viewID + " has no method \"" + method + "\" marked with the [PunRPC](C#) property! Args: "
                + string.Join(", ", args.Select(a => a?.GetType().Name ?? "null")));
    }

    static MethodInfo[] RpcMethods(Type t)
    {
        if (rpcMethods.TryGetValue(t, out var found)) return found;
        var list = new List<MethodInfo>();
        var seen = new HashSet<string>();
        for (var x = t; x != null && x != typeof(UnityEngine.MonoBehaviour); x = x.BaseType)
            foreach (var m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.IsDefined(typeof(PunRPC), true) && seen.Add(m.Name + "(" + string.Join(",", m.GetParameters().Select(p => p.ParameterType)) + ")"))
                    list.Add(m);
        return rpcMethods[t] = list.ToArray();
    }

    // Arguments for the parameters, with an optional trailing PhotonMessageInfo; numbers convert to numeric/enum parameters.
    static object[] Bind(ParameterInfo[] ps, object[] args, PhotonMessageInfo info)
    {
        int n = args.Length;
        if (ps.Length != n && !(ps.Length == n + 1 && ps[n].ParameterType == typeof(PhotonMessageInfo))) return null;
        var call = new object[ps.Length];
        for (int i = 0; i < n; i++)
        {
            var t = ps[i].ParameterType;
            var a = args[i];
            if (a == null ? t.IsValueType : !t.IsInstanceOfType(a))
            {
                if (a == null || a is string || !(a is IConvertible) || !(t.IsEnum || t.IsPrimitive)) return null;
                a = t.IsEnum ? Enum.ToObject(t, a) : Convert.ChangeType(a, t, CultureInfo.InvariantCulture);
            }
            call[i] = a;
        }
        if (ps.Length > n) call[n] = info;
        return call;
    }

    /// <summary>
    /// Only components implementing IPunObservable are called. An observed Transform or Rigidbody,
    /// which PUN serializes by itself, sends nothing here.
    /// </summary>
    internal static void Observe(PhotonView v, PhotonStream s, PhotonPlayer sender)
    {
        var info = new PhotonMessageInfo(sender, time, v);
        foreach (var c in v.ObservedComponents)
            if (c is IPunObservable ob && c != null) ob.OnPhotonSerializeView(s, info);
    }

    // Every 1/sendRateOnSerialize s: the state of this client's views goes to the peers in its room.
    internal static void Serialize()
    {
        var r = room;
        if (r == null || sendRateOnSerialize <= 0 || Time.time - lastTick < 1f / sendRateOnSerialize - 1e-4f) return;
        lastTick = Time.time;
        if (!r.players.Any(p => p.peer != null && !p.IsInactive)) return;
        foreach (var v in views.Values.Where(v => v != null && v.isMine && v.gameObject.activeInHierarchy).OrderBy(v => v.viewID).ToList())
        {
            var s = new PhotonStream(true, null);
            PhotonCloud.Safe(() => Observe(v, s, player));
            if (s.Count > 0) PhotonCloud.SendToPeers(r, "State view " + v.viewID + " " + PhotonCloud.Fmt(s.data));
            var tv = v.GetComponent<PhotonTransformView>();
            if (tv != null) PhotonCloud.SendToPeers(r, "Move view " + v.viewID + " " + PhotonCloud.Fmt(v.transform.position) + " speed " + PhotonCloud.Fmt(tv.speed));
        }
    }
}
