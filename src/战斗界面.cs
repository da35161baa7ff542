using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using MongoDB.Bson;
using UnityEngine;

/// <summary>
/// The battle screen: which input stage the battle is in, which panel it shows, and the player's
/// instructions to the server.
/// </summary>
public class 战斗界面 : BaseViewModel<战斗界面>
{
    public InputStageTypeCode inputStageTypeCode;

    private string _currentNode;
    /// <summary>The battle panel shown: "人物手动指令", "武将手动指令" or "自动战斗".</summary>
    public string CurrentNode
    {
        get { return _currentNode; }
        set { SetProperty(ref _currentNode, value); }
    }

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.战斗_输入阶段, On战斗_输入阶段);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.战斗_输入阶段, On战斗_输入阶段);
    }

    /// <summary>A new input stage (key 1): auto mode answers it at once, otherwise its manual panel opens.</summary>
    private void On战斗_输入阶段(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out inputStageTypeCode);
        Debug.LogFormat("战斗_输入阶段 {0}", inputStageTypeCode);
        if (视图_战斗_自动指令.Instance.IsEnableAuto)
        {
            视图_战斗_自动指令.Instance.EnableAuto();
        }
        else if (inputStageTypeCode == InputStageTypeCode.角色手动阶段)
        {
            GoToNode("人物手动指令");
        }
        else if (inputStageTypeCode == InputStageTypeCode.武将手动阶段)
        {
            GoToNode("武将手动指令");
        }
    }

    /// <summary>Shows a battle panel: the manual-command view for the two manual nodes, none for auto.</summary>
    public void GoToNode(string name)
    {
        CurrentNode = name;
        if (name == "人物手动指令" || name == "武将手动指令")
        {
            GraphNodeLoader.LoadNode("战斗", "手动指令");
        }
        else if (name == "自动战斗")
        {
            视图_战斗_手动指令.Instance.View.Hide();
        }
    }

    /// <summary>Sends one instruction and keeps it as the command auto mode repeats for this stage.</summary>
    public void SendAction(string name, CombatSeat seat, BattleInstructionType type, byte skillId, short propId, ObjectId targetId)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.战斗_指令, seat, type, skillId, propId, targetId);
        视图_战斗_自动指令.Instance.SaveAction(name, seat, type, skillId, propId);
    }
}
