// Stand-in for Photon PUN classic (players and rooms): PhotonPlayer, Room, team and score extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string NickName { get; set; }
    public bool IsLocal { get; }
    public bool IsInactive { get; internal set; }
    public Hashtable CustomProperties { get; } = new Hashtable();
    public bool IsMasterClient => room != null && room.masterId == ID;

    internal Room room;
    internal Peer peer;
    internal float until;

    internal PhotonPlayer(bool isLocal, int id, string name)
    {
        IsLocal = isLocal;
        ID = id;
        NickName = name;
    }

    // Merges the properties (null removes a key); the peers in the room are told.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        foreach (var kv in propertiesToSet)
        {
            if (kv.Value == null) CustomProperties.Remove(kv.Key);
            else CustomProperties[kv.Key] = kv.Value;
        }
        if (room != null && room == PhotonNetwork.room) PhotonCloud.SendToPeers(room, "Props " + this + " " + PhotonCloud.Fmt(propertiesToSet));
    }

    internal static PhotonPlayer Find(int id) => PhotonNetwork.room?.Get(id);

    public override string ToString() => "#" + ID.ToString("00") + " '" + NickName + "'";
}

public class Room
{
    public string Name { get; }
    public bool IsOpen, IsVisible;
    public byte MaxPlayers;
    public int PlayerTtl;
    public Hashtable CustomProperties { get; } = new Hashtable();
    public int PlayerCount => players.Count(p => !p.IsInactive);

    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly List<NetObj> cache = new List<NetObj>();
    internal readonly List<BufRpc> buffer = new List<BufRpc>();
    internal int nextActor = 1, masterId, sceneSub;
    internal readonly object[] lobbyProps;

    internal Room(string name, RoomOptions o)
    {
        Name = name;
        IsOpen = o.IsOpen;
        IsVisible = o.IsVisible;
        MaxPlayers = o.MaxPlayers;
        PlayerTtl = o.PlayerTtl;
        lobbyProps = o.CustomRoomPropertiesForLobby ?? new string[0];
        if (o.CustomRoomProperties != null)
            foreach (var kv in o.CustomRoomProperties) CustomProperties[kv.Key] = kv.Value;
    }

    // Inactive players keep their slot.
    internal bool Full => MaxPlayers > 0 && players.Count >= MaxPlayers;
    internal PhotonPlayer Get(int id) => players.FirstOrDefault(p => p.ID == id);
    internal PhotonPlayer Master => players.FirstOrDefault(p => p.ID == masterId && !p.IsInactive);

    public override string ToString() => "Room: '" + Name + "' " + (IsVisible ? "visible" : "hidden") + "," + (IsOpen ? "open" : "closed") + " " + PlayerCount + "/" + MaxPlayers + " players.";
}

public static class PunTeams
{
    public enum Team : byte { none, red, blue }
}

public static class TeamExtensions
{
    public static PunTeams.Team GetTeam(this PhotonPlayer player) =>
        player?.CustomProperties["team"] is object t ? (PunTeams.Team)Convert.ToByte(t) : PunTeams.Team.none;

    public static void SetTeam(this PhotonPlayer player, PunTeams.Team team) =>
        player.SetCustomProperties(new Hashtable { { "team", (byte)team } });
}

public static class ScoreExtensions
{
    public static void SetScore(this PhotonPlayer player, int newScore) =>
        player.SetCustomProperties(new Hashtable { { "score", newScore } });

    /// <summary>
    /// A score stored as anything but an int reads as 0 here. PUN casts the stored value and would
    /// throw.
    /// </summary>
    public static int GetScore(this PhotonPlayer player) => player.CustomProperties["score"] is int s ? s : 0;
}
