/*
 * Tests the manager that sets up the login, moments and analytics SDKs, polls the unread moment
 * count into the dock badge, and handles the login, bind and moment sub-events. Settings, login
 * state, profile and the SDK history are static, so the constructor resets them. It also points
 * the API server at a local web API on a free port, and Dispose puts the saved address back.
 * StartManager must run before any pushed event, because it sets the ids and settings before the
 * component's first frame.
 */
using System.Linq;
using Components.IPL.Scripts;
using GameWebApiStandIn;
using Hope.Common.Code;
using Host;
using TapTap.Common;
using TapTap.Login;
using TapTap.Moment;
using TapTap.TapDB;
using UnityEngine;
using Xunit;

public class TaptapTests : SceneTest
{
    readonly GameWebApi webApi = GameWebApi.OnFreePort();
    /// <summary>
    /// Saved so that Dispose can restore the shared static settings for later tests.
    /// </summary>
    readonly string apiServer = GameManager.Settings.ApiServer;
    readonly 视图_Dock dock;

    public TaptapTests()
    {
        GameManager.Settings.ApiServer = webApi.Address;
        TapLogin.Logout();
        TaptapManager.TapProfile = null;
        TapCommon.History.Clear();
        HostScene.View<TopMessageViewModel>();
        dock = HostScene.View<视图_Dock>();
        HostScene.View<视图_用户登录>().View.Show(true);
        HostScene.View<视图_主页默认界面>();
    }

    public override void Dispose()
    {
        base.Dispose();
        GameManager.Settings.ApiServer = apiServer;
        webApi.Dispose();
    }

    static TaptapManager StartManager()
    {
        var manager = new GameObject("TaptapManager").AddComponent<TaptapManager>();
        manager.AppId = "100001";
        manager.ClientId = "hope-client";
        manager.LocalSettings = GameManager.Settings;
        // The ids are assigned before this frame, so they are in place when the component starts.
        // The test then finds the client id copied into the SDKs.
        PlayerLoop.RunFrame();
        return manager;
    }

    [Fact]
    public void StartInitialisesTheSdkAndShowsABadgeWhenSignedOut()
    {
        StartManager();
        Assert.Equal(("hope-client", "hope-client", "taptap"), (TapLogin.ClientId, TapMoment.ClientId, TapDB.ChannelId));
        Assert.Equal((GameManager.Settings.ToVersionString(), false), (TapDB.GameVersion, TapDB.AdvertiserIdCollection));
        PlayerLoop.Run(4.9f);
        Assert.Null(dock.内嵌动态数量);
        // The first badge update happens at 5 seconds, not at 4.9. When signed out, it shows "1".
        PlayerLoop.Run(0.1f);
        Assert.Equal((true, "1"), (dock.内嵌动态红点, dock.内嵌动态数量));
    }

    [Fact]
    public void SignedInTheBadgeShowsTheUnreadCountEveryMinute()
    {
        TapLogin.Login();
        TapMoment.UnreadCount = 3;
        StartManager();
        PlayerLoop.Run(5);
        Assert.Equal((true, "3"), (dock.内嵌动态红点, dock.内嵌动态数量));
        TapMoment.UnreadCount = 0;
        // After the first poll at 5 seconds the next comes 60 seconds later. So the badge keeps
        // its old value at 64 seconds and clears at 65.
        PlayerLoop.Run(59);
        Assert.True(dock.内嵌动态红点);
        PlayerLoop.Run(1);
        Assert.False(dock.内嵌动态红点);
        // Polling the count sends no SDK operation to the game server.
        Assert.DoesNotContain(Ops, o => o.Code == OperationEventCode.TapSdk);
    }

    [Fact]
    public void LoginKeepsTheServersTokenAndShowsHome()
    {
        StartManager();
        Push(SubEventCode.TapLogin);
        PlayerLoop.Run(0.1f);
        Assert.False(视图_用户登录.Instance.View.IsVisible);
        Assert.True(视图_主页默认界面.Instance.View.IsVisible);
        // The token saved from the web API's answer is 32 characters long.
        Assert.Equal(32, PlayerPrefs.GetString("Token").Length);

        TaptapManager.Instance.Logout();
        // With the web API gone, the next login fails with a message and leaves the user signed
        // out.
        webApi.Dispose();
        Push(SubEventCode.TapLogin);
        PlayerLoop.RunFrame();
        Assert.StartsWith("TapTap登录失败", TopMessageViewModel.Instance.Message);
        Assert.False(TapLogin.IsSignedIn);
    }

    [Fact]
    public void BindWithTheSavedTokenRefreshesTheProfileElseSignsOut()
    {
        StartManager();
        Push(SubEventCode.TapLogin);
        PlayerLoop.RunFrame();
        Push(SubEventCode.TapBind, D(1, true));
        PlayerLoop.RunFrame();
        Assert.Equal("绑定成功", TopMessageViewModel.Instance.Message);
        Assert.Equal("union-tap-", TaptapManager.Unionid.Substring(0, 10));

        // A token the web API never issued makes the bind fail. The user is signed out and Unionid
        // becomes empty.
        PlayerPrefs.SetString("Token", "not-issued");
        Push(SubEventCode.TapBind, D(1, false));
        PlayerLoop.RunFrame();
        Assert.Equal("登录已失效,请重新登录", TopMessageViewModel.Instance.Message);
        Assert.False(TapLogin.IsSignedIn);
        Assert.Equal("", TaptapManager.Unionid);
    }

    [Fact]
    public void MomentsScenesAndReviewOpenAndTheirResultsGoToTheServer()
    {
        StartManager();
        dock.内嵌动态红点 = true;
        Push(SubEventCode.TapOpenMoment);
        // Opening moments clears the dot and sets the count to "0".
        Assert.Equal((false, "0"), (dock.内嵌动态红点, dock.内嵌动态数量));
        Push(SubEventCode.TapCloseMoment, D(1, "m1", 2, "c1"));
        Push(SubEventCode.TapCloseMoment, D(1, "m1"));
        Push(SubEventCode.TapOpenScene, D(1, "12"));
        Push(SubEventCode.TapOpenReview);
        Assert.Equal(new[] { "Moment", "Close m1/c1", "Close", "Page shortcut 12", "Review 100001" }, TapCommon.History);
        // The open, the two closes and the scene open each send one operation, with these first
        // arguments in order. The review sends none.
        Assert.Equal(new[] { 30000, 30100, 30100, 30000 }, Ops.Where(o => o.Code == OperationEventCode.TapSdk).Select(o => (int)o.Args[0]));
        AssertLastOp(OperationEventCode.TapSdk, 30000, "Page shortcut 12");
    }
}
