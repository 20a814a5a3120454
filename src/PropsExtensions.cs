using ExitGames.Client.Photon;

/// <summary>
///     Extension Method to let you use the player props without any "magic keys".
/// </summary>
public static class PropsExtensions
{
    public static void SetCustomFangDanYi(this PhotonPlayer player, string FangDanYiId)
    {
        var fangDanYiProp = new Hashtable
        {
            {"FangDanYi", FangDanYiId}
        };

        // Synced through room custom properties like the ping.
        player.SetCustomProperties(fangDanYiProp);
    }

    public static string GetCustomFangDanYi(this PhotonPlayer player)
    {
        var userdata = player.CustomProperties;
        object currentFangDanYi;
        // When the key is missing, the out value is null, so this returns null.
        if (userdata.TryGetValue("FangDanYi", out currentFangDanYi))
            return (string) currentFangDanYi;
        return (string) currentFangDanYi;
    }
}
