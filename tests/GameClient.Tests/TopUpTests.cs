/*
 * Tests the top-up view: opening it from a milestone event, its base data flags, the per-tab
 * requests, the cumulative, month card and fund lists, and payment. The constructor adds a
 * GameManager and the message and prop detail views, because the payment and detail asserts read
 * from them. Each test pushes sub-events and checks bound values and the last operation sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Components.IPL.Scripts;
using Hope.Common.Code;
using Hope.Common.Model;
using Host;
using UnityEngine;
using Xunit;

public class TopUpTests : SceneTest
{
    readonly 视图_充值 topUp;

    public TopUpTests()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        HostScene.View<TopMessageViewModel>();
        HostScene.View<视图_道具静态详情>();
        topUp = HostScene.View<视图_充值>("其他", "充值");
        PlayerLoop.RunFrame();
    }

    [Fact]
    public void TopUpShowsItsBaseDataAndTabs()
    {
        Push(SubEventCode.里程碑_打开充值界面);
        // The view becomes visible after one more frame than the push takes. By then it has sent
        // its base data request and then the first-top-up info request.
        PlayerLoop.RunFrame();
        Assert.True(topUp.View.IsVisible);
        Assert.Equal(new[] { OperationEventCode.充值_基础数据, OperationEventCode.里程碑_首次充值_信息 }, Ops.Select(o => o.Code));
        Assert.Equal(视图_充值.PayPageTab.超值礼包, topUp.PageTab);

        // Base data is keyed from 1 to 17. The asserts show which show flags, amounts and steps
        // come out of these values.
        Push(SubEventCode.充值_基础数据, D(1, true, 2, 0, 3, 6, 4, 0, 5, 30, 6, 0, 7, 68, 8, 1, 9, 1, 10, (byte)2, 15, true, 16, 3, 17, (byte)4));
        Assert.Equal(new[] { true, false, true, false, true, false }, new[] { topUp.ShowB1, topUp.ShowB2, topUp.ShowB3, topUp.ShowB4, topUp.ShowB5, topUp.ShowB6 });
        Assert.Equal((0, 2, (byte)2, (byte)4), (topUp.PayC1Amount, topUp.PayC2Amount, topUp.PayStep1, topUp.PayStep6));
        Assert.Equal((true, true, 3), (topUp.HasPendingItem, topUp.ShowW1, topUp.W1RemainAmount));

        topUp.ClickPageTab("累积充值");
        AssertLastOp(OperationEventCode.充值_打开累积充值面板);
        topUp.ClickPageTab("超级月卡");
        AssertLastOp(OperationEventCode.福利_杀价基础信息);
        topUp.ClickPageTab("成长基金");
        AssertLastOp(OperationEventCode.福利_成长基金_打开面板);
        topUp.ClickPageTab("限时礼包");
        AssertLastOp(OperationEventCode.里程碑_打开充值界面);
        int sent = Ops.Count;
        // An unknown tab name keeps the current tab and sends nothing.
        topUp.ClickPageTab("不存在");
        Assert.Equal(视图_充值.PayPageTab.超值礼包, topUp.PageTab);
        Assert.Equal(sent, Ops.Count);
    }

    [Fact]
    public void CumulativeMonthCardAndFundListsFillTheirRows()
    {
        var props = new List<object> { new IntIntItem { Id = 1001, V = 5 }, new IntIntItem { Id = 4242, V = 1 }, new IntIntItem { Id = 1002, V = 2 } };
        Push(SubEventCode.充值_发送累充列表, D(1, new List<object> { D(1, (byte)3, 2, "累充100元", 3, props, 4, TotalPayItemStatus.可领取) }, 2, 12800));
        // The total arrives as 12800 and is shown as 12800 / 100 = 128.
        Assert.Equal(128, topUp.TotalPay);
        var row = Assert.Single(topUp.TotalPayItemList);
        // Prop 4242 has no entry and is left out, so the row lists two props.
        Assert.Equal(new[] { "prop_1001", "prop_1002" }, row.PropList.Select(p => p.Sprite));
        row.PropList[1].ClickCommand.Execute();
        Assert.Equal("体力丹", 视图_道具静态详情.Instance.Name);
        row.ClickCommand.Execute();
        // Clicking the row claims its reward with the row's byte id 3.
        AssertLastOp(OperationEventCode.充值_领取累积充值奖励, (byte)3);

        var stages = new List<object> { D(1, (byte)1, 2, "一阶", 4, 100), D(1, (byte)2, 2, "二阶", 4, 300) };
        // The expiry date is shown as year-month-day. With a score of 150 and stages at 100 and
        // 300, the two stage rows come out white and green.
        Push(SubEventCode.福利_月卡状态, D(1, (byte)2, 2, 150, 3, new DateTime(2027, 1, 31), 4, true, 5, false, 6, stages));
        Assert.Equal(((byte)2, 150, "2027-01-31", true), (topUp.Stage, topUp.Score, topUp.ExpireAt, topUp.IsActive));
        Assert.Equal(new[] { Color.white, Color.green }, topUp.MonthItemList.Select(m => m.Color));
        topUp.ReceiveCommand.Execute();
        AssertLastOp(OperationEventCode.福利_月卡激活领取);
        topUp.购买月卡("m1");
        AssertLastOp(OperationEventCode.福利_购买月卡);

        Push(SubEventCode.福利_成长基金_全部信息, D(1, new List<object> { D(1, (byte)1, 2, 1000, 5, 1500, 10, true) }));
        // The monthly return is key 5 minus key 2: 1500 - 1000 = 500.
        Assert.Equal((500, true), (topUp.ItemList[0].MonthReturn, topUp.ItemList[0].Active));
        topUp.ItemList[0].BuyCommand.Execute();
        AssertLastOp(OperationEventCode.福利_成长基金_购买, (byte)1);
        topUp.一键领取收益();
        AssertLastOp(OperationEventCode.福利_成长基金_一键领取盈利);
    }

    [Fact]
    public void PayingGoesToAlipayWhichIsNotInstalledHere()
    {
        topUp.官方充值("sn-6");
        AssertLastOp(OperationEventCode.购买商品和钻石_新, "sn-6", 1);
        Push(SubEventCode.购买商品里程碑_商品下单, D(1, "prepay-1"));
        // A prepay id triggers the payment app, which is absent here, so a not-installed message
        // shows.
        Assert.Equal("未安装支付宝", TopMessageViewModel.Instance.Message);

        // A currency update is a plain event rather than a sub-event, so it is pushed directly and
        // needs its own frame.
        GameServerStandIn.GameServer.Push((byte)EventCode.CurrencyUpdated, D(1, 600, 2, 9000));
        PlayerLoop.RunFrame();
        Assert.Equal((600, 9000), (topUp.Crystal, topUp.Gold));

        var console = Console.Out;
        var printed = new StringWriter();
        // Console output is captured to check the printed address and restored in finally, so a
        // throw can't leave it redirected.
        Console.SetOut(printed);
        try { topUp.充余额("https://shop.example/recharge"); }
        finally { Console.SetOut(console); }
        Assert.Contains("https://shop.example/recharge", printed.ToString());
    }
}
