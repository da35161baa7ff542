/*
 * Tests the mini-game's view model, ad manager and login by building them in the host scene and
 * checking their bound properties and static fields. Score, last ad time, login, store and reached
 * achievements are static, so the constructor resets them before building anything. It then adds
 * the views and components, sets the three unit ids and a 30-second wait, runs one frame and
 * blocks on the login. Because of that, every test starts signed in with the ranking already
 * loaded.
 */
using System;
using System.Linq;
using ByteDance.Union;
using Components.CommonUi.Scripts;
using Host;
using LeanCloud.Storage;
using TapTap.Achievement;
using TapTap.Login;
using UnityEngine;
using Xunit;

public class MiniGameTests : SceneTest
{
    readonly TTGameManager game;
    readonly TTAdManager ads;

    public MiniGameTests()
    {
        LCStore.Reset();
        TapLogin.Logout();
        TapAchievement.Reached.Clear();
        TTGameManager.MyScore = 0;
        // Ten minutes back is well past the 30-second wait, so an earlier show does not hold up
        // the first 加载广告.
        TTAdManager.LastShowAt = DateTime.Now.AddMinutes(-10);
        game = HostScene.View<TTGameManager>();
        HostScene.View<ToastManager>();
        HostScene.View<视图_礼物提示框>();
        new GameObject("TTTapManager").AddComponent<TTTapManager>();
        new GameObject("AdFunctionScript").AddComponent<AdFunctionScript>();
        ads = new GameObject("TTAdManager").AddComponent<TTAdManager>();
        (ads.UnitId1, ads.UnitId2, ads.UnitId3, ads.WaitSecond) = ("unit-1", "unit-2", "unit-3", 30);
        PlayerLoop.RunFrame();
        // Wait blocks until the login task ends, so the tests can read IsLogin and ItemList
        // straight away.
        TTTapManager.Instance.StartLoginAsync().Wait();
    }

    [Fact]
    public void SigningInShowsTheRankingAroundThePlayer()
    {
        Assert.True(game.IsLogin && game.ShowGuide);
        Assert.Equal("看广告赚积分,积分越高排名越靠前。", game.GuideContent);
        Assert.Equal("喜欢这个游戏吗?去TapTap给我们写个评价吧!", game.CommentConfirmContent);
        Assert.Equal("发现新版本,是否前往更新?", game.UpdateConfirmContent);
        var me = Assert.Single(game.ItemList, r => r.IsMe);
        // After login the player's row has 10 points and rank 13, and the same pair appears in the
        // static MyScore and MyRank.
        Assert.Equal(("匿名玩家", 10L, 13), (me.Username, me.Score, me.Rank));
        Assert.Equal((10L, 13L), (TTGameManager.MyScore, TTGameManager.MyRank));
        Assert.Empty(TapAchievement.Reached);

        // Adds to the existing score: 10 + 60000 = 60010. That moves the player to rank 3 in a
        // list that now runs from rank 8 down to 1, and reaches four achievements.
        game.更新积分(60000);
        Assert.Equal(Enumerable.Range(1, 8).Reverse(), game.ItemList.Select(r => r.Rank));
        Assert.Equal((3, 60010L), (game.ItemList.Single(r => r.IsMe).Rank, TTGameManager.MyScore));
        Assert.Equal("匿名玩家", game.ItemList.Single(r => r.Rank == 5).Username);
        Assert.Equal(new[] { "ach001", "ach002", "ach003", "ach004" }, TapAchievement.Reached.OrderBy(a => a));
    }

    [Fact]
    public void ARewardedAdAddsItsPointsAfterTheCooldown()
    {
        ads.加载广告();
        // Loading starts with the flag set and a countdown of 60.
        Assert.Equal((true, (byte)60), (game.LoadingAd, game.AdLoadingSecond));
        PlayerLoop.Run(1.1f);
        Assert.Equal("unit-1", PangleManager.UnitId);
        Assert.False(game.LoadingAd);
        // The reward arrives one second after the ad request: 10 + 1000 = 1010. By now about two
        // seconds have passed, so the countdown is at 58.
        PlayerLoop.Run(1);
        Assert.Equal(1010L, TTGameManager.MyScore);
        Assert.Equal((byte)58, game.AdLoadingSecond);

        // Clearing the unit id lets the next asserts tell whether any later ad was requested.
        PangleManager.UnitId = null;
        ads.加载广告();
        // 28 seconds after the last show is still inside the 30-second wait, so no ad is requested
        // yet.
        PlayerLoop.Run(28);
        Assert.Null(PangleManager.UnitId);
        // Stopping here keeps the wait from ending in a request, even when 5 more seconds carry it
        // past 30.
        ads.停止加载();
        PlayerLoop.Run(5);
        Assert.Null(PangleManager.UnitId);

        ads.加载广告();
        PlayerLoop.Run(30.5f);
        Assert.Equal("unit-1", PangleManager.UnitId);
        // Stopping before the reward step leaves the score at 1010.
        ads.停止加载();
        PlayerLoop.Run(3);
        Assert.Equal(1010L, TTGameManager.MyScore);
    }

    [Fact]
    public void FailingUnitsFallBackInTurnThenTheToastTellsWhy()
    {
        // An empty first unit makes the first request fail. After 5 more seconds the manager tries
        // unit-2, which then pays the 1000 points.
        ads.UnitId1 = "";
        ads.加载广告();
        PlayerLoop.Run(1.1f);
        Assert.Equal("", PangleManager.UnitId);
        PlayerLoop.Run(5);
        Assert.Equal("unit-2", PangleManager.UnitId);
        PlayerLoop.Run(2);
        Assert.Equal(1010L, TTGameManager.MyScore);

        (ads.UnitId1, ads.UnitId2) = ("unit-1", "");
        // Starts directly at the empty second unit, so the fallback moves on to unit-3.
        ads.LoadAd(0, ads.UnitId2);
        PlayerLoop.Run(6.1f);
        Assert.Equal("unit-3", PangleManager.UnitId);

        game.LoadingAd = true;
        // NoAdCode clears the loading flag and shows a not-found toast. Code 40042 is asserted to
        // show a too-frequent toast instead.
        game.OnAdError(AdFunctionScript.NoAdCode);
        Assert.False(game.LoadingAd);
        Assert.Equal("未找到广告,请稍后再试", ToastManager.Instance.Message);
        game.OnAdError(40042);
        Assert.Equal("请求太频繁,请稍后再试", ToastManager.Instance.Message);
    }

    [Fact]
    public void DialogFlagsAndTheGiftPrompt()
    {
        game.打开介绍(false);
        game.打开评论(true);
        game.打开更新(true);
        Assert.Equal((false, true, true), (game.ShowGuide, game.ShowComment, game.ShowUpdate));
        // The page flag also drives the static UserStop: closing the page sets it, and opening the
        // page clears it.
        game.打开广告加载页面(false);
        Assert.Equal((false, true), (game.LoadingAd, TTAdManager.UserStop));
        game.打开广告加载页面(true);
        Assert.Equal((true, false), (game.LoadingAd, TTAdManager.UserStop));

        string changed = null;
        game.PropertyChanged += (sender, e) => changed = e.PropertyName;
        game.Capturing = true;
        Assert.Equal("Capturing", changed);

        game.测试提示();
        Assert.Equal(("价值不错", "积分+1000"), (视图_礼物提示框.Instance.Title, 视图_礼物提示框.Instance.Content));
    }
}
