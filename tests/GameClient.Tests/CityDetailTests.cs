/*
 * Checks the siege city detail view: showing a city requests its attack list and detail, and
 * pushed events fill its status text, attack list, own generals and battle reports. Times are
 * shown one second below the pushed value, with hours only when an hour or more is left. So 3601
 * reads 01:00:00, 91 reads 01:30 and 20 reads 00:19.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Host;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

public class CityDetailTests : SceneTest
{
    readonly 视图_攻城战_城池详情 city;

    public CityDetailTests()
    {
        // The frame lets Start run on the view before each test pushes to it.
        city = HostScene.View<视图_攻城战_城池详情>("攻城战", "城池详情");
        PlayerLoop.RunFrame();
    }

    static SubEventCode Code(AttackSubEventCode code) => (SubEventCode)code;

    [Fact]
    public void ShowingACityAsksForItsAttackListAndDetail()
    {
        // An unknown city id sends nothing and leaves the name unset.
        视图_攻城战_城池详情.Show(99);
        Assert.Null(city.CityName);
        Assert.Empty(Ops);

        视图_攻城战_城池详情.Show(2);
        Assert.Equal(("洛阳", "每小时银两+500"), (city.CityName, city.AwardContent));
        Assert.Equal(new[] { OperationEventCode.攻城战_进攻列表, OperationEventCode.攻城战_城池详情 }, Ops.Select(o => o.Code));
        AssertLastOp(OperationEventCode.攻城战_城池详情, (short)2);
        PlayerLoop.RunFrame();
        Assert.True(city.View.IsVisible);
        // Showing another city while visible sends both requests again, for four in all.
        视图_攻城战_城池详情.Show(3);
        AssertLastOp(OperationEventCode.攻城战_城池详情, (short)3);
        Assert.Equal(4, Ops.Count);
    }

    [Fact]
    public void CityDetailShowsPeaceCountdownOrWar()
    {
        视图_攻城战_城池详情.Show(1);
        // A detail for city 2 while city 1 is shown is ignored.
        Push(Code(AttackSubEventCode.城池详情), D(1, (short)2, 2, CityStatus.交战, 3, (short)50));
        Assert.Null(city.CityStatusString);

        Push(Code(AttackSubEventCode.城池详情), D(1, (short)1, 2, CityStatus.正常, 3, (short)3601));
        Assert.Equal(("无", "无", "开战倒计时:01:00:00"), (city.RedFactionString, city.BlueFactionString, city.CityStatusString));
        // Twenty frames take one second off, which drops the hour field: the 3600 shown becomes
        // 59:59.
        PlayerLoop.Run(1);
        Assert.Equal("开战倒计时:59:59", city.CityStatusString);

        // Keys 7 and 8 fill the red, attacking side, and keys 5 and 6 the blue, defending side.
        Push(Code(AttackSubEventCode.城池详情), D(1, (short)1, 2, CityStatus.交战, 5, "青龙帮", 6, (short)12, 7, "白虎帮", 8, (short)30));
        Assert.Equal(("白虎帮(攻击方30人)", "青龙帮(防守方12人)", "战斗中"), (city.RedFactionString, city.BlueFactionString, city.CityStatusString));
    }

    [Fact]
    public void AttackListFillsAddsReplacesAndDeletes()
    {
        视图_攻城战_城池详情.Show(1);
        ObjectId a = ObjectId.GenerateNewId(), b = ObjectId.GenerateNewId(), c = ObjectId.GenerateNewId();
        var list = new List<object>
        {
            D(1, a, 2, (short)1, 3, CityAnimalStatus.出征, 4, (short)3601, 5, "云长", 7, "甲", 8, (byte)5),
            D(1, ObjectId.GenerateNewId(), 2, (short)77, 5, "无名"),
            D(1, b, 2, (short)2, 3, CityAnimalStatus.撤兵, 4, (short)91, 5, "翼德", 7, "乙", 8, (byte)4),
        };
        // The entry with only an id, 77 under key 2 and a name is left out of the list. The others
        // keep their order and all show level 80.
        Push(Code(AttackSubEventCode.进攻列表), D(1, list));
        Assert.Equal(new[] { "云长", "翼德" }, city.AttackList.Select(m => m.AnimalName));
        Assert.Equal(new[] { "01:00:00抵达", "01:30后返回" }, city.AttackList.Select(m => m.TravelInfo));
        Assert.All(city.AttackList, m => Assert.Equal(80, m.Level));

        Push(Code(AttackSubEventCode.进攻列表_添加), D(1, c, 3, (short)3, 4, CityAnimalStatus.出征, 5, (short)10, 6, "子龙", 9, (byte)4));
        Assert.Equal(4, city.AttackList[2].Star);
        // Giving c 0 under key 2 moves it to the front, and its star, status and time are
        // replaced.
        Push(Code(AttackSubEventCode.进攻列表_更新), D(1, c, 2, (short)0, 3, (short)3, 4, CityAnimalStatus.撤兵, 5, (short)20, 6, (byte)2));
        Assert.Equal(new[] { c, a, b }, city.AttackList.Select(m => m.Id));
        Assert.Equal(("子龙", 2, "00:19后返回"), (city.AttackList[0].AnimalName, city.AttackList[0].Star, city.AttackList[0].TravelInfo));
        Push(Code(AttackSubEventCode.进攻列表_删除), D(1, a));
        Assert.Equal(new[] { c, b }, city.AttackList.Select(m => m.Id));
    }

    [Fact]
    public void MyGeneralsShowWhereTheyAreAndTheirCommands()
    {
        视图_攻城战_城池详情.Show(3);
        city.ClickPageTab("我的武将");
        AssertLastOp(OperationEventCode.攻城战_我的武将);
        ObjectId a = ObjectId.GenerateNewId(), b = ObjectId.GenerateNewId(), c = ObjectId.GenerateNewId();
        Push(Code(AttackSubEventCode.我的武将), D(1, new List<object>
        {
            D(1, a, 2, (short)1, 3, "云长", 4, CityAnimalStatus.出征, 5, (short)2, 6, (short)61),
            D(1, b, 2, (short)2, 3, "翼德", 4, CityAnimalStatus.驻留城池, 5, (short)1),
            D(1, c, 2, (short)3, 3, "子龙", 4, CityAnimalStatus.城内),
        }));
        // City ids become names, with 2 giving the name Show(2) displayed. An outgoing general
        // shows time and destination on two lines.
        Assert.Equal(new[] { "01:00抵达\n洛阳", "驻留城池长安", "城内" }, city.MyList.Select(m => m.TravelInfo));

        Push(Code(AttackSubEventCode.我的武将_更新), D(1, a, 2, CityAnimalStatus.撤兵, 3, (short)3, 4, (short)11));
        Assert.Equal("00:10从许昌返回", city.MyList[0].TravelInfo);
        Push(Code(AttackSubEventCode.我的武将_更新), D(1, a, 2, CityAnimalStatus.城内, 3, (short)1, 4, (short)50));
        Assert.Equal((CityAnimalStatus.城内, "许昌"), (city.MyList[0].Status, city.MyList[0].CityName));

        // The commands act on the second general, and the attack also carries the shown city, 3.
        city.MyList[1].AttackCommand.Execute();
        AssertLastOp(OperationEventCode.攻城战_派遣军队, (short)3, b);
        city.MyList[1].CancelCommand.Execute();
        AssertLastOp(OperationEventCode.攻城战_撤回军队, b);
        city.MyList[1].SpeedUpCommand.Execute();
        AssertLastOp(OperationEventCode.攻城战_加速, b);
        city.MyList[1].ViewCommand.Execute();
        AssertLastOp((OperationEventCode)AreaEventCode.切换至指定观察地点, (short)3);

        city.ClickPageTab("战报");
        AssertLastOp(OperationEventCode.攻城战_城池战报, (short)3);
        var battleId = ObjectId.GenerateNewId();
        Push(Code(AttackSubEventCode.城池战报), D(1, new List<object> { D(1, battleId, 2, "青龙帮攻下许昌") }));
        city.LogList[0].ClickCommand.Execute();
        AssertLastOp(OperationEventCode.皇城争夺_战报, battleId);
    }
}
