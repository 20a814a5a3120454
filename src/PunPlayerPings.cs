using ExitGames.Client.Photon;

/// <summary>
///     Defines an Extension Method to let you use the player ping without any "magic keys".
/// </summary>
public class PunPlayerPings
{
    /// <summary>
    /// This must match the "livePing" literal used by the extension methods below.
    /// </summary>
    public const string PlayerPingProp = "livePing";
}

public static class PingExtensions
{
    public static void SetCustomPing(this PhotonPlayer player, int newPing)
    {
        var pingProp = new Hashtable
        {
            {"livePing", newPing}
        };

        // Custom properties are synced to the room, so other players can read this ping.
        player.SetCustomProperties(pingProp);
    }

    public static int GetCustomPing(this PhotonPlayer player)
    {
        var userdata = player.CustomProperties;
        object currentPing;
        // A player who never set a ping reads as 0.
        if (userdata.TryGetValue("livePing", out currentPing))
            return (int) currentPing;
        return 0;
    }
}
