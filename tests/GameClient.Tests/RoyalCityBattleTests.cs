/*
 * Tests the royal city battle view model by pushing server sub-events and checking what it shows,
 * and which operations it sends back through AssertLastOp. March and Animal build the byte-keyed
 * parameter dictionaries that the view reads for a troop and a general. The tests cover the
 * faction ranking with its running timers, tabs and their red dots, choosing generals, the
 * marching troop list, and rallies and battle reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Host;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

public class RoyalCityBattleTests : SceneTest
{
    readonly 视图_皇城争夺战 battle;

    public RoyalCityBattleTests()
    {
        // The bubble-message view has to exist because the general-picking test reads
        // 视图_冒泡消息.Instance.Message.
        HostScene.View<视图_冒泡消息>();
        battle = HostScene.View<视图_皇城争夺战>();
        PlayerLoop.RunFrame();
    }

    /// <summary>
    /// Keys: 1 id, 2 leader name, 3 faction, 4 remaining seconds, 7 status (marching by default).
    /// Keys 5 and 6 carry fixed numbers.
    /// </summary>
    static Dictionary<byte, object> March(ObjectId id, string owner, int second, KingBattleStatus status = KingBattleStatus.行军中) =>
        D(1, id, 2, owner, 3, "青龙帮", 4, second, 5, 3, 6, 9000, 7, status);

    /// <summary>
    /// Key 2 is a type number that the view turns into a model name. The tests show 101, 102 and
    /// 103 being mapped, and 999 being dropped.
    /// </summary>
    static Dictionary<byte, object> Animal(ObjectId id, short type, string name) => D(1, id, 2, type, 3, name, 4, (byte)3, 5, 1200);

    [Fact]
    public void RefreshShowsTheFactionAndItsRankingCountingUp()
    {
        battle.View.Show(true);
        AssertLastOp(OperationEventCode.刷新长安信息);
        // Each entry has key 1 seconds, key 2 faction name and key 3 a flag. The view lists them
        // in the opposite order to the push.
        var ranking = new List<object> { D(1, 100, 2, "白虎帮", 3, false), D(1, 3599, 2, "青龙帮", 3, true) };
        Push(SubEventCode.刷新长安, D(1, ObjectId.GenerateNewId(), 2, "青龙帮", 3, ranking));
        Assert.True(battle.ShowFactionName);
        Assert.Equal(new[] { "青龙帮", "白虎帮" }, battle.帮派排行.Select(r => r.FactionName));
        Assert.Equal("59:59", battle.帮派排行[0].TimeStr);
        // Only the entry flagged true counts up. 3599 + 1 = 3600 reaches an hour, so it shows
        // "01:00:00", while 100 seconds stays "01:40".
        PlayerLoop.Run(1);
        Assert.Equal(("01:00:00", "01:40"), (battle.帮派排行[0].TimeStr, battle.帮派排行[1].TimeStr));

        // Without key 1 and with an empty name, the faction name is hidden.
        Push(SubEventCode.刷新长安, D(2, "", 3, new List<object>()));
        Assert.False(battle.ShowFactionName);
        battle.View.Hide(true);
        AssertLastOp(OperationEventCode.离开分区);
    }

    [Fact]
    public void TabsAskForTheirDataAndClearTheirDots()
    {
        Push(SubEventCode.我的部队_添加, March(ObjectId.GenerateNewId(), "我", 10));
        Push(SubEventCode.防守列表_添加, March(ObjectId.GenerateNewId(), "守军", 10));
        Push(SubEventCode.添加战报, D(1, ObjectId.GenerateNewId()));
        // Each add event raises the red dot of its own tab.
        Assert.True(battle.我的部队红点 && battle.战场红点 && battle.战报红点);

        // The 我的 and 战报 tabs each request their list. By the time 战场 is opened, all three dots are
        // cleared.
        battle.ClickPageTab("我的");
        AssertLastOp(OperationEventCode.请求我的部队皇城争霸);
        battle.ClickPageTab("战报");
        AssertLastOp(OperationEventCode.请求战报列表皇城争霸);
        battle.ClickPageTab("战场");
        Assert.False(battle.我的部队红点 || battle.战场红点 || battle.战报红点);
        battle.ClickPageTab("皇宫");
        // The 皇宫 tab name selects the 长安 page.
        Assert.Equal(视图_皇城争夺战.KingBattlePageTab.长安, battle.PageTab);
    }

    [Fact]
    public void PickingGeneralsStartsOrJoinsAnAttack()
    {
        ObjectId a = ObjectId.GenerateNewId(), b = ObjectId.GenerateNewId();
        battle.点击发起进攻按钮();
        Assert.True(battle.显示我的武将);
        AssertLastOp(OperationEventCode.派遣武将_请求_全部可用武将_皇城争霸);
        Push(SubEventCode.皇城争夺战_可用武将列表, D(1, new List<object> { Animal(a, 101, "云长"), Animal(ObjectId.GenerateNewId(), 999, "无名"), Animal(b, 103, "子龙") }));
        // The unknown type 999 is left out, so only two of the three generals remain.
        Assert.Equal(new[] { "关羽", "赵云" }, battle.AnimalList.Select(x => x.ModelName));

        battle.AnimalList[1].SelectCommand.Execute();
        battle.确认发起进攻();
        Assert.False(battle.显示我的武将);
        // The selected ids go out as a single array argument, so only b appears.
        AssertLastOp(OperationEventCode.开始皇城争霸, new object[] { new[] { b } });

        battle.点击加入集结按钮();
        Push(SubEventCode.皇城争夺战_可用武将列表, D(1, new List<object> { Animal(a, 101, "云长"), Animal(b, 103, "子龙") }));
        // Selecting all and then clicking a leaves only b selected for the rally join.
        battle.全选我的武将();
        battle.AnimalList[0].SelectCommand.Execute();
        battle.确认发起进攻();
        AssertLastOp(OperationEventCode.加入皇城争霸_集结, new object[] { new[] { b } });

        int sent = Ops.Count;
        battle.全选我的武将();
        battle.确认发起进攻();
        // With nothing selected, confirming sends no operation and shows the bubble message
        // instead.
        Assert.Equal(sent, Ops.Count);
        Assert.Equal("请选择至少一个武将", 视图_冒泡消息.Instance.Message);
    }

    [Fact]
    public void TroopListsRefreshAddUpdateDeleteAndCountDown()
    {
        ObjectId a = ObjectId.GenerateNewId(), b = ObjectId.GenerateNewId(), c = ObjectId.GenerateNewId();
        Push(SubEventCode.进攻_行军中_全量刷新, D(1, new List<object> { March(a, "甲", 2), March(b, "乙", 61) }));
        // An add whose id is already in the list replaces that row in place (a goes from 2 to 5).
        // A new id c is appended after it.
        Push(SubEventCode.进攻_行军中_添加, March(a, "甲", 5));
        Push(SubEventCode.进攻_行军中_添加, March(c, "丙", 7));
        Assert.Equal(new[] { 5, 61, 7 }, battle.行军中列表.Select(m => m.Second));
        Assert.True(battle.战场红点);
        // An update for an id that isn't in the list changes nothing. The delete then removes c by
        // id.
        Push(SubEventCode.进攻_行军中_更新, March(ObjectId.GenerateNewId(), "丁", 9));
        Push(SubEventCode.进攻_行军中_删除, D(1, c));
        Assert.Equal(new[] { "甲", "乙" }, battle.行军中列表.Select(m => m.LeaderName));

        PlayerLoop.Run(5);
        // After 5 seconds, 甲's 5 reaches 0 and shows "已抵达", while 乙 has 61 - 5 = 56, which shows
        // as "00:56".
        Assert.Equal(("已抵达", "00:56"), (battle.行军中列表[0].TimeStr, battle.行军中列表[1].TimeStr));

        battle.行军中列表[1].ClickCommand.Execute();
        Assert.Equal((true, "乙"), (battle.显示部队详情, battle.部队领导名));
        AssertLastOp(OperationEventCode.打开集结详情皇城争霸, b);
        Push(SubEventCode.皇城争夺战_队伍详情, D(1, new List<object> { Animal(a, 102, "翼德") }));
        Assert.Equal("张飞", Assert.Single(battle.部队武将列表).ModelName);
        battle.行军中列表[1].BackCommand.Execute();
        // Recall and speed-up each send the row's own id.
        AssertLastOp(OperationEventCode.召回皇城争霸, b);
        battle.行军中列表[1].SpeedCommand.Execute();
        AssertLastOp(OperationEventCode.加速皇城争霸, b);
    }

    [Fact]
    public void RallyAndReports()
    {
        battle.点击发起集结按钮();
        AssertLastOp(OperationEventCode.创建皇城争霸_集结);
        battle.点击加速集结按钮();
        AssertLastOp(OperationEventCode.加速皇城争霸_集结请求);
        battle.点击取消集结按钮();
        AssertLastOp(OperationEventCode.取消皇城争霸_集结请求);

        ObjectId a = ObjectId.GenerateNewId(), b = ObjectId.GenerateNewId();
        // Key 1 is the leader's march and key 2 the destination list, so the rally counts as
        // created with one destination.
        Push(SubEventCode.帮派集结详情_刷新, D(1, March(ObjectId.GenerateNewId(), "帮主", 3, KingBattleStatus.集结中), 2, new List<object> { March(a, "甲", 0) }));
        Assert.Equal((true, "帮主", 1), (battle.集结已创建, battle.集结发起人, battle.集结目的地.Count));
        Push(SubEventCode.集结行军队列_添加, March(b, "乙", 30));
        Push(SubEventCode.集结行军目的地_删除, D(1, a));
        Assert.Equal(new[] { b }, battle.集结目的地.Select(m => m.Id));
        PlayerLoop.Run(1);
        // The leader's 3 seconds with status 集结中 count down: "00:02" after 1 second, and "已抵达"
        // after 2 more.
        Assert.Equal("00:02", battle.集结剩余时间描述);
        PlayerLoop.Run(2);
        Assert.Equal("已抵达", battle.集结剩余时间描述);
        // With status 行军中 the description stays "已抵达", even though 90 seconds remain.
        Push(SubEventCode.帮派集结详情_刷新, D(1, March(ObjectId.GenerateNewId(), "帮主", 90, KingBattleStatus.行军中), 2, new List<object>()));
        PlayerLoop.Run(1);
        Assert.Equal("已抵达", battle.集结剩余时间描述);
        Push(SubEventCode.帮派集结详情_取消集结);
        Assert.False(battle.集结已创建);
        Assert.Empty(battle.集结目的地);

        ObjectId old = ObjectId.GenerateNewId(), recent = ObjectId.GenerateNewId();
        Push(SubEventCode.战报列表, D(1, new List<object> { D(1, old, 2, new DateTime(2026, 12, 1)) }));
        Push(SubEventCode.皇城争夺_战报添加, D(1, recent, 2, new DateTime(2026, 12, 2)));
        // The same report id pushed twice is listed once, and the later report comes before the
        // old one.
        Push(SubEventCode.皇城争夺_战报添加, D(1, recent, 2, new DateTime(2026, 12, 2)));
        Assert.Equal(new[] { recent, old }, battle.战报列表.Select(r => r.Id));
        battle.战报列表[1].ClickCommand.Execute();
        AssertLastOp(OperationEventCode.查看战报皇城争奇, old);
    }
}
