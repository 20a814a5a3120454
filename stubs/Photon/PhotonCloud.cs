// Stand-in for Photon PUN classic (the Photon cloud, in process): rooms, the event queue to this client, scripted peers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public static class PhotonCloud
{
    public static string Address;
    public static bool Answering;
    public static int Ping;
    public static readonly List<Room> Rooms = new List<Room>();

    static readonly List<KeyValuePair<long, Action>> queue = new List<KeyValuePair<long, Action>>();
    static int insertAt = -1;
    static long stamp;

#pragma warning disable CA2255 // hooked into the engine when the stub assembly loads
    [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
    internal static void Hook()
    {
        Engine.Resetting += Reset;
        Engine.BeforeUpdate += Deliver;
        Engine.AfterLateUpdate += PhotonNetwork.Serialize;
        Reset();
    }

    static void Reset()
    {
        Address = "127.0.0.1";
        Answering = true;
        Ping = 30;
        Rooms.Clear();
        queue.Clear();
        insertAt = -1;
        PhotonNetwork.Reset();
    }

    public static Peer AddPeer(string nick) => new Peer(nick);

    // The local client loses its connection; its room keeps it inactive for PlayerTtl.
    public static void DropConnection() => PhotonNetwork.Lost();

    // Something reaching this client on a later frame.
    internal static void Post(Action a) => queue.Add(new KeyValuePair<long, Action>(Engine.Frame, a));

    // The next step of the answer being delivered (same pass), or a later frame outside a delivery.
    internal static void Then(Action a)
    {
        if (insertAt < 0) Post(a);
        else queue.Insert(insertAt++, new KeyValuePair<long, Action>(stamp, a));
    }

    internal static void Callback(string name, object arg = null) =>
        Then(() => Engine.SendToAll(name, arg == null ? new object[0] : new[] { arg }));

    /// <summary>
    /// Answers and events reach the game only from the start of a later frame, and they stay queued
    /// while a scene load is pending. PUN dispatches incoming messages in its PhotonHandler's
    /// Update and holds them only while isMessageQueueRunning is false.
    /// </summary>
    static void Deliver()
    {
        foreach (var r in Rooms.ToList())
            foreach (var p in r.players.Where(p => p.IsInactive && p.until <= Time.time).ToList()) Leave(r, p, false);
        while (queue.Count > 0 && queue[0].Key < Engine.Frame && !Engine.SceneLoadPending)
        {
            stamp = queue[0].Key;
            var a = queue[0].Value;
            queue.RemoveAt(0);
            insertAt = 0;
            Safe(a);
            insertAt = -1;
        }
    }

    // As Unity does for a script's exception: logged, the frame goes on.
    internal static void Safe(Action a)
    {
        try { a(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    internal static Room Find(string name) => Rooms.FirstOrDefault(r => r.Name == name);

    internal static void SendToPeers(Room r, string line)
    {
        foreach (var p in r.players)
            if (p.peer != null && !p.IsInactive) p.peer.Received.Add(line);
    }

    // A remote peer enters a room; it gets what this client has cached there.
    internal static bool Join(Room r, PhotonPlayer p)
    {
        if (r == null || p.room != null || !r.IsOpen || r.Full) return false;
        p.ID = r.nextActor++;
        p.room = r;
        r.players.Add(p);
        if (r.Master == null) r.masterId = p.ID;
        if (PhotonNetwork.room != r) return true;
        int me = PhotonNetwork.player.ID;
        foreach (var o in r.cache.Where(o => o.sender == me)) p.peer.Received.Add(o.Line());
        foreach (var b in r.buffer.Where(b => b.sender == me)) p.peer.Received.Add(RpcLine(b.view, b.method, b.args));
        Post(() => { if (PhotonNetwork.room == r && p.room == r) Engine.SendToAll("OnPhotonPlayerConnected", p); });
        return true;
    }

    // A player leaves: inactive while PlayerTtl runs, or for good (its objects and buffered RPCs go with it).
    internal static void Leave(Room r, PhotonPlayer p, bool inactive)
    {
        var gone = new List<NetObj>();
        if (inactive)
        {
            p.IsInactive = true;
            p.until = Time.time + r.PlayerTtl / 1000f;
        }
        else
        {
            r.players.Remove(p);
            p.room = null;
            gone = r.cache.Where(o => o.owner == p.ID).ToList();
            r.cache.RemoveAll(gone.Contains);
            r.buffer.RemoveAll(b => b.sender == p.ID || gone.Any(o => o.ids.Contains(b.view)));
            if (r.players.Count == 0) Rooms.Remove(r);
        }
        PhotonPlayer master = null;
        if (r.masterId == p.ID)
        {
            master = r.players.Where(x => !x.IsInactive).OrderBy(x => x.ID).FirstOrDefault();
            r.masterId = master?.ID ?? 0;
        }
        if (PhotonNetwork.room != r || p == PhotonNetwork.player) return;
        Post(() =>
        {
            if (PhotonNetwork.room != r) return;
            foreach (var o in gone) PhotonNetwork.RemoveLocal(o);
            if (!inactive) Callback("OnPhotonPlayerDisconnected", p);
            if (master != null) Callback("OnMasterClientSwitched", master);
        });
    }

    internal static int[] Alloc(Room r, int actor, ref int sub, int n)
    {
        var ids = new int[n];
        for (int i = 0; i < n; i++)
        {
            int id;
            do { sub = sub % 999 + 1; id = actor * 1000 + sub; }
            while (PhotonView.Find(id) != null || ids.Contains(id) || r.cache.Any(o => o.ids != null && o.ids.Contains(id)));
            ids[i] = id;
        }
        return ids;
    }

    internal static string RpcLine(int view, string method, object[] args) => "RPC " + method + "(view " + view + ") " + Fmt(args);

    // Readable form of what goes over the wire, e.g. [0.2, 1, "Tom"].
    internal static string Fmt(object o)
    {
        switch (o)
        {
            case null: return "null";
            case string s: return "\"" + s + "\"";
            case bool b: return b ? "true" : "false";
            case Vector3 v: return "(" + Fmt(v.x) + ", " + Fmt(v.y) + ", " + Fmt(v.z) + ")";
            case Quaternion q: return "(" + Fmt(q.x) + ", " + Fmt(q.y) + ", " + Fmt(q.z) + ", " + Fmt(q.w) + ")";
            case IDictionary d: return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => Fmt(k) + ": " + Fmt(d[k]))) + "}";
            case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Fmt)) + "]";
            case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
            default: return o.ToString();
        }
    }
}

// A scripted remote client in the cloud. Received lists what this client sent it.
public class Peer
{
    public readonly PhotonPlayer Player;
    public readonly List<string> Received = new List<string>();
    int sub;

    internal Peer(string nick)
    {
        Player = new PhotonPlayer(false, -1, nick) { peer = this };
    }

    Room room => Player.room;
    bool WithMe => room != null && room == PhotonNetwork.room;

    public Room CreateRoom(string name, Hashtable props, byte maxPlayers, int playerTtl)
    {
        if (room != null || PhotonCloud.Find(name) != null) return null;
        var r = new Room(name, new RoomOptions
        {
            CustomRoomProperties = props, CustomRoomPropertiesForLobby = props?.Keys.Select(k => k.ToString()).ToArray(), MaxPlayers = maxPlayers, PlayerTtl = playerTtl
        });
        PhotonCloud.Rooms.Add(r);
        PhotonCloud.Join(r, Player);
        return r;
    }

    public bool JoinRoom(string name) => PhotonCloud.Join(PhotonCloud.Find(name), Player);

    public void Leave()
    {
        if (room != null) PhotonCloud.Leave(room, Player, false);
    }

    // An object owned by this peer; made on this client at once when it shares the room.
    public GameObject Instantiate(string prefab, Vector3 position, Quaternion rotation)
    {
        var r = room;
        if (r == null) return null;
        var o = new NetObj { prefab = prefab, pos = position, rot = rotation, owner = Player.ID, sender = Player.ID };
        if (WithMe) return PhotonNetwork.Spawn(o, n => PhotonCloud.Alloc(r, Player.ID, ref sub, n), r);
        var asset = Resources.Load(prefab) as GameObject;
        o.ids = PhotonCloud.Alloc(r, Player.ID, ref sub, asset != null ? asset.GetComponentsInChildren<PhotonView>(true).Length : 1);
        r.cache.Add(o);
        return null;
    }

    public void RPC(int viewId, string method, params object[] args) =>
        ToMe(viewId, v => PhotonNetwork.Exec(v, method, args ?? new object[0], Player));

    public void SendState(int viewId, params object[] values) =>
        ToMe(viewId, v => PhotonNetwork.Observe(v, new PhotonStream(false, values), Player));

    public void Move(int viewId, Vector3 pos) => ToMe(viewId, v => v.transform.position = pos);

    // As a master would: sets the room's scene; a synced client in the room loads it.
    public void LoadLevel(string scene)
    {
        var r = room;
        if (r == null) return;
        r.CustomProperties["curScn"] = scene;
        if (WithMe) PhotonCloud.Post(PhotonNetwork.SyncScene);
    }

    void ToMe(int viewId, Action<PhotonView> a)
    {
        var r = room;
        if (!WithMe) return;
        PhotonCloud.Post(() =>
        {
            if (PhotonNetwork.room != r || room != r) return;
            var v = PhotonView.Find(viewId);
            if (v == null) Debug.LogWarning("Received an event for view " + viewId + " which does not exist on this client.");
            else a(v);
        });
    }
}

// One networked instantiation as the room caches it.
internal class NetObj
{
    public string prefab;
    public Vector3 pos;
    public Quaternion rot;
    public int[] ids;
    public int owner, sender;
    public GameObject local;

    public string Line() => "Instantiate " + prefab + " (view " + string.Join(", ", ids) + ") owner " + owner + " at " + PhotonCloud.Fmt(pos);
}

internal class BufRpc
{
    public int view, sender;
    public string method;
    public object[] args;
}
