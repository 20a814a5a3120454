using UnityEngine;
using Xunit;

public class LauncherTests : HostTest
{
    const string V = "Canvas/LauncherView/";

    [Fact]
    public void StartShowsVersionNoticeAndConnects()
    {
        Do("wait 2");
        Assert.Equal("版本号：3.0", Text(V + "Btns/Version"));
        Assert.StartsWith("公告\n", Text(V + "SystemMessageBackground/SystemMessage"));
        Assert.False(Active(V + "LoadMask"));
        Assert.True(Active(V + "TutorialMask"));
        Assert.True(Active(V + "Btns/InputName"));
        Assert.Equal("：0", Text(V + "Btns/Gold/GoldText"));
        Assert.True(PhotonNetwork.insideLobby);
        Assert.Equal(4, ServiceDataManager.loadCount);
        Do("click " + V + "TutorialMask/CloseBtn");
        Assert.False(Active(V + "TutorialMask"));
    }
}
