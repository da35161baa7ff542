/*
 * Checks the ladder view, which shows counts, rankings, battle reports and regions and runs a
 * delayed match request. It also checks the league view, which reads opponent entries whose keys
 * start at 0 and challenges by member id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Host;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

public class LadderAndLeagueTests : SceneTest
{
    readonly 视图_天梯赛 ladder;

    public LadderAndLeagueTests()
    {
        // The frame runs Start on the view before each test.
        ladder = HostScene.View<视图_天梯赛>("天梯", "天梯赛");
        PlayerLoop.RunFrame();
    }

    /// <summary>
    /// Score is 1000 minus the rank, every entry is in the same region, and the section decides the
    /// step name.
    /// </summary>
    static Dictionary<byte, object> Rank(int rank, byte section) => D(1, rank, 2, 1000 - rank, 3, "玩家" + rank, 4, "一区", 5, section);

    [Fact]
    public void LadderShowsRankingsReportsAndRegions()
    {
        ladder.View.Show(true);
        AssertLastOp((OperationEventCode)6200);

        Push((SubEventCode)6201, D(1, 3, 2, 1, 3, 5));
        Assert.Equal((3, 1, 5), (ladder.RemainAmount, ladder.RemainBuyAmount, ladder.RemainBuyLimitAmount));
        Push((SubEventCode)6202, Rank(12, 2));
        Assert.Equal((12, "黄金"), (ladder.MyRank.Rank, ladder.MyRank.StepName));

        Push((SubEventCode)6203, D(1, new List<object> { Rank(1, 4), Rank(4, 4), Rank(5, 3) }, 2, (byte)2, 3, (byte)3));
        // Ranks 1 and 4 share section 4, yet rank 1 gets its own step name.
        Assert.Equal(new[] { "无敌爸爸", "王者", "钻石" }, ladder.RankList.Select(r => r.StepName));
        Assert.Equal((1, 2, false), (ladder.SelectedRegionId, ladder.MyRegionId, ladder.IsSameRegion));

        var battleId = ObjectId.GenerateNewId();
        Push((SubEventCode)6204, D(1, new List<object> { D(1, 30, 3, SectionEnum.白银, 5, "对手", 7, battleId, 8, true) }));
        ladder.BattleLogList[0].ClickCommand.Execute();
        AssertLastOp((OperationEventCode)5001, battleId);
        Assert.Equal(("白银", true), (ladder.BattleLogList[0].StepName, ladder.BattleLogList[0].IsWin));

        // Picking the region already selected sends nothing.
        int sent = Ops.Count;
        ladder.OnRegionChanged(1);
        Assert.Equal(sent, Ops.Count);
        ladder.OnRegionChanged(2);
        Assert.True(ladder.IsSameRegion);
        AssertLastOp((OperationEventCode)6204, (byte)3);
        ladder.返回我的赛区();
        AssertLastOp((OperationEventCode)6204, (byte)3);
        ladder.购买次数();
        AssertLastOp((OperationEventCode)6202);
    }

    [Fact]
    public void MatchingSendsOnceAfterOneToFiveSecondsUnlessStopped()
    {
        ladder.开始匹配();
        ladder.开始匹配();
        Assert.True(ladder.Matching);
        // 0.95 s is 19 frames and sends nothing. After 4.1 s more (82 frames, 5.05 s in all)
        // exactly one request has gone out, though matching was started twice.
        PlayerLoop.Run(0.95f);
        Assert.Empty(Ops);
        PlayerLoop.Run(4.1f);
        Assert.Equal(new[] { (OperationEventCode)6201 }, Ops.Select(o => o.Code));
        Assert.False(ladder.Matching);

        ladder.开始匹配();
        // Stopping before the delay ends means no request follows even after 6 s.
        ladder.停止匹配();
        PlayerLoop.Run(6);
        Assert.Single(Ops);
        Assert.False(ladder.Matching);
    }

    [Fact]
    public void LeagueReadsItsShortHeadersAndChallengesByMemberId()
    {
        var league = HostScene.View<视图_排位赛>("联赛", "排位赛");
        PlayerLoop.RunFrame();
        league.View.Show(true);
        AssertLastOp(OperationEventCode.GetActorChallengeLeagueInfoList);

        var member = ObjectId.GenerateNewId();
        var opponents = new List<object> { D(0, member, 1, (short)120, 3, "张三", 8, (short)4, 18, 35), D(1, (short)90, 3, "李四") };
        Push(SubEventCode.RankLeaguePartakeList, D(1, opponents, 2, (short)5, 3, (short)7, 4, (short)300));
        Assert.Equal((5, 7, (short)300), (league.RemainCount, league.MyRank, league.MyScore));
        Assert.Equal(new[] { "张三", "李四" }, league.LeagueEntityList.Select(e => e.ActorName));
        Assert.Equal(((short)4, 35), (league.LeagueEntityList[0].Rank, league.LeagueEntityList[0].Level));

        // A partial update keeps values it omits. Only the short under key 3 changes the rank; the
        // int under key 2 leaves the count at 5, and the missing list leaves no entries.
        Push(SubEventCode.RankLeaguePartakeList, D(2, 4, 3, (short)6));
        Assert.Equal((5, 6, (short)300), (league.RemainCount, league.MyRank, league.MyScore));
        Assert.Empty(league.LeagueEntityList);

        Push(SubEventCode.RankLeaguePartakeList, D(1, opponents));
        league.LeagueEntityList[0].ChallengeCommand.Execute();
        AssertLastOp(OperationEventCode.ChallengeLeaguePlayer, member);
        // Hiding the league view asks for player info.
        league.View.Hide(true);
        AssertLastOp(OperationEventCode.GetActorChallengePlayerInfo);
    }
}
