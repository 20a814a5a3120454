/// <summary>
/// 可选的 Photon 服务器：地址和区域。
/// </summary>
public class LiveServer
{
    public string host;

    public CloudRegionCode cloudRegionCode;

    public LiveServer(string host, CloudRegionCode cloudRegionCode)
    {
        this.host = host;
        this.cloudRegionCode = cloudRegionCode;
    }
}

/// <summary>
/// 匹配状态：未匹配、等待进房间、已在房间。
/// </summary>
public enum MatchingState
{
    None,
    Waiting,
    InRoom
}
