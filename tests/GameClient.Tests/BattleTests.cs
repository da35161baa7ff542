/*
 * Drives battle views with pushed server events and simulated frames, then checks what they show
 * and which operations they send. One test records a manual skill command, lets auto mode resend
 * it when its one-second countdown ends, and turns auto off again. The other checks that a screen
 * showing when a battle starts is hidden during it and back afterwards.
 */
using System.Linq;
using Components.Battle.Scripts;
using Hope.Common.Code;
using Hope.Common.Model;
using Host;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

public class BattleTests : SceneTest
{
    [Fact]
    public void AutoBattleRepeatsTheSavedCommandOfEachStage()
    {
        new GameObject("HeroManager").AddComponent<HeroManager>();
        Push(SubEventCode.玩家信息, D(1, 20, 2, 1));
        var screen = HostScene.View<战斗界面>();
        var manual = HostScene.View<视图_战斗_手动指令>("战斗", "手动指令");
        var auto = new GameObject("Auto").AddComponent<视图_战斗_自动指令>();
        PlayerLoop.RunFrame();
        Assert.Equal(("横扫千军", (byte)12), (auto.CharacterAction.FunctionName, auto.CharacterAction.SkillId));

        Push(SubEventCode.战斗_输入阶段, D(1, InputStageTypeCode.角色手动阶段));
        PlayerLoop.RunFrame();
        Assert.Equal(("人物手动指令", true), (screen.CurrentNode, manual.View.IsVisible));
        var target = ObjectId.GenerateNewId();
        screen.SendAction("火球", CombatSeat.中排, BattleInstructionType.Skill, 3, 0, target);
        AssertLastOp(OperationEventCode.战斗_指令, CombatSeat.中排, BattleInstructionType.Skill, (byte)3, (short)0, target);
        Assert.True(auto.CharacterAction.HasFunctionName);

        auto.EnableAuto();
        PlayerLoop.RunFrame();
        Assert.Equal(("自动战斗", (byte)1, false), (screen.CurrentNode, auto.CharacterAction.RemainSecond, manual.View.IsVisible));
        // Auto begins with one second left. The first 0.9 s is 18 frames and must not resend.
        // Another 0.2 s (4 frames) passes the second, and the saved skill goes out again with
        // ObjectId.Empty in place of the manual target.
        PlayerLoop.Run(0.9f);
        Assert.Single(Ops);
        PlayerLoop.Run(0.2f);
        AssertLastOp(OperationEventCode.战斗_指令, CombatSeat.中排, BattleInstructionType.Skill, (byte)3, (short)0, ObjectId.Empty);

        Push(SubEventCode.战斗_输入阶段, D(1, InputStageTypeCode.武将手动阶段));
        PlayerLoop.Run(0.2f);
        AssertLastOp(OperationEventCode.战斗_指令, CombatSeat.前排, BattleInstructionType.Common, (byte)0, (short)0, ObjectId.Empty);

        Push(SubEventCode.战斗_输入阶段, D(1, InputStageTypeCode.武将手动阶段));
        // Auto is switched off straight after the stage arrives. A whole second (20 frames) then
        // passes with no fourth operation, and the manual general node stays current.
        auto.DisableAuto();
        PlayerLoop.Run(1);
        Assert.Equal(3, Ops.Count);
        Assert.Equal("武将手动指令", screen.CurrentNode);

        auto.SaveAction("", CombatSeat.后排, BattleInstructionType.Common, 0, 7);
        Assert.False(auto.AnimalAction.HasFunctionName);
    }

    [Fact]
    public void ScreensShowingWhenABattleBeginsComeBackAfterIt()
    {
        new GameObject("BattleManager").AddComponent<BattleManager>();
        var league = HostScene.View<视图_排位赛>("联赛", "排位赛");
        var screen = HostScene.View<战斗界面>("战斗", "战斗界面");
        PlayerLoop.RunFrame();

        Push(SubEventCode.战斗_开始);
        Push(SubEventCode.战斗_结束);
        Assert.False(league.View.IsVisible);

        league.View.Show(true);
        Push(SubEventCode.战斗_开始);
        PlayerLoop.RunFrame();
        Assert.True(BattleManager.IsBattleActive);
        Assert.Equal((false, true), (league.View.IsVisible, screen.View.IsVisible));
        AssertLastOp(OperationEventCode.GetActorChallengePlayerInfo);

        Push(SubEventCode.战斗_结束);
        PlayerLoop.RunFrame();
        Assert.False(BattleManager.IsBattleActive);
        Assert.Equal((true, false), (league.View.IsVisible, screen.View.IsVisible));
        AssertLastOp(OperationEventCode.GetActorChallengeLeagueInfoList);
        // One request comes from showing the league view before the battle and one from its return
        // after it.
        Assert.Equal(2, Ops.Count(o => o.Code == OperationEventCode.GetActorChallengeLeagueInfoList));
    }
}
