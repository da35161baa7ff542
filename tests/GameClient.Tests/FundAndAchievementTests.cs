/*
 * Checks the growth fund view, which lists funds and sends buy and collect requests. It also
 * checks the achievements panel, which lists, replaces, deletes and scores achievements pushed to
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Host;
using UnityEngine;
using Xunit;

public class FundAndAchievementTests : SceneTest
{
    [Fact]
    public void GrowthFundListsFundsNetOfPriceAndBuysAndCollects()
    {
        var fund = HostScene.View<视图_成长基金>("福利", "成长基金");
        PlayerLoop.RunFrame();
        fund.View.Show(true);
        AssertLastOp(OperationEventCode.Welfare_Fund_List);

        Push(SubEventCode.Welfare_GrowthFund_All, D(1, new List<object>
        {
            D(1, (byte)1, 2, 1000, 5, 1200, 9, "初级基金"),
            D(1, (byte)2, 2, 3000, 5, 2500, 9, "高级基金"),
        }));
        Assert.Equal(new[] { "初级基金", "高级基金" }, fund.ItemList.Select(f => f.FundName));
        // Monthly return is the value under key 5 minus the value under key 2: 1200 − 1000 = 200
        // and 2500 − 3000 = −500.
        Assert.Equal(new[] { 200, -500 }, fund.ItemList.Select(f => f.MonthReturn));

        fund.ItemList[1].BuyCommand.Execute();
        AssertLastOp(OperationEventCode.Welfare_Fund_Buy, (byte)2);
        fund.一键领取收益();
        AssertLastOp(OperationEventCode.Welfare_Fund_Receive);
    }

    /// <summary>
    /// Puts mine under key 3 and target under key 4, with key 5 false and key 6 the type.
    /// </summary>
    static Dictionary<byte, object> Achievement(int id, int mine, int target, byte type) =>
        D(1, id, 2, "成就" + id, 3, mine, 4, target, 5, false, 6, type);

    [Fact]
    public void AchievementsListReplaceDeleteScoreAndCommands()
    {
        var panel = HostScene.View<视图_成就面板>("其他", "成就");
        PlayerLoop.RunFrame();
        panel.View.Show(true);
        AssertLastOp(OperationEventCode.RecentAchievements);

        Push(SubEventCode.RecentAchievements, D(1, new List<object> { Achievement(1, 5, 5, 0), Achievement(2, 4, 5, 1), Achievement(3, 0, 0, 2) }, 2, 30));
        Assert.Equal(30, panel.Score);
        // An achievement counts as done when mine reaches target, so 5/5 and 0/0 are green and 4/5
        // red.
        Assert.Equal(new[] { true, false, true }, panel.ItemList.Select(a => a.Achieved));
        Assert.Equal(new[] { Color.green, Color.red, Color.green }, panel.ItemList.Select(a => a.Color));

        // An added achievement replaces the one of the same type in place, so 7 takes the place of
        // 2 and 9/5 counts as done. Type 3 has no match, so the count stays 3.
        Push(SubEventCode.AchievementAdded, Achievement(7, 9, 5, 1));
        Assert.Equal(new[] { 1, 7, 3 }, panel.ItemList.Select(a => a.Id));
        Assert.True(panel.ItemList[1].Achieved);
        Push(SubEventCode.AchievementAdded, Achievement(8, 1, 5, 3));
        Assert.Equal(3, panel.ItemList.Count);

        Push(SubEventCode.AchievementDelete, D(1, 1));
        Push(SubEventCode.AchievementDelete, D(1, 99));
        Assert.Equal(new[] { 7, 3 }, panel.ItemList.Select(a => a.Id));

        Push(SubEventCode.AchievementScore, D(1, 45));
        Assert.Equal(45, panel.Score);
        // A score sent as text reads as 0.
        Push(SubEventCode.AchievementScore, D(1, "45"));
        Assert.Equal(0, panel.Score);

        panel.ItemList[0].CheckCommand.Execute();
        AssertLastOp(OperationEventCode.AchievementCheck, 7);
        panel.ItemList[1].ReceiveCommand.Execute();
        AssertLastOp(OperationEventCode.AchievementReceive, 3);
    }
}
