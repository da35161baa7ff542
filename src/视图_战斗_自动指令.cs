/*
 * Remembers one pending battle command for the character and one for the animal, and in auto mode
 * sends the one that matches the current input stage after a short delay. SaveAction writes the
 * caller's choice into the slot for the stage read from 战斗界面.Instance. EnableAuto starts
 * CheckInput, which waits, counts RemainSecond down and passes the saved fields to SendAction.
 * DisableAuto stops that coroutine, zeroes both countdowns and returns the UI to the manual node
 * for the stage. Both slots are created in Start, so SaveAction, EnableAuto and DisableAuto need
 * Start to have run.
 */
using System.Collections;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_战斗_自动指令 : BindableMonoBehaviour
{
	/// <summary>
	/// Set in Awake; holds whichever instance woke last.
	/// </summary>
	public static 视图_战斗_自动指令 Instance;

    /// <summary>
    /// One remembered command: Seat, InstructionType, SkillId and PropId go to SendAction as they
    /// stand, and RemainSecond is the countdown shown while auto mode waits.
    /// </summary>
    public class SavedAction : BindableObject
    {
        public CombatSeat Seat;
        public BattleInstructionType InstructionType;
        public byte SkillId;
        public short PropId;

        private bool _hasFunctionName;

        public bool HasFunctionName
        {
            get
            {
                return _hasFunctionName;
            }
            set
            {
                SetProperty(ref _hasFunctionName, value);
            }
        }

        /// <summary>
        /// Display name kept until Start or SaveAction overwrites it.
        /// </summary>
        private string _functionName = "物理攻击";

        public string FunctionName
        {
            get
            {
                return _functionName;
            }
            set
            {
                SetProperty(ref _functionName, value);
            }
        }

        private byte _remainSecond;

        public byte RemainSecond
        {
            get
            {
                return _remainSecond;
            }
            set
            {
                SetProperty(ref _remainSecond, value);
            }
        }
    }

    private SavedAction _characterAction;

    public SavedAction AnimalAction
    {
        get { return _animalAction; }
        set { SetProperty(ref _animalAction, value); }
    }

    public SavedAction CharacterAction
    {
        get
        {
            return _characterAction;
        }
        set
        {
            SetProperty(ref _characterAction, value);
        }
    }

    SavedAction _animalAction;

    bool _isEnableAuto;

    public bool IsEnableAuto
    {
        get { return _isEnableAuto; }
        set { SetProperty(ref _isEnableAuto, value); }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Registered under this name for data binding; OnDestroy removes it.
        BindingHelper.AddSource("视图_战斗_自动指令", this);
        CharacterAction = new SavedAction();
        CharacterAction.InstructionType = BattleInstructionType.Skill;

        // Without CharacterMeta the character slot keeps SkillId 0 and the default FunctionName,
        // still as a Skill instruction.
        if (HeroManager.CharacterMeta != null)
        {
            CharacterAction.SkillId = (byte)HeroManager.CharacterMeta.Skill2.Id;
            CharacterAction.FunctionName = HeroManager.CharacterMeta.Skill2.Name;
        }

        AnimalAction = new SavedAction();
        AnimalAction.InstructionType = BattleInstructionType.Common;
    }

    void OnDestroy()
    {
        BindingHelper.RemoveSource(this);
    }

    public void EnableAuto()
    {
        // Stopping first keeps repeated calls from running two CheckInput coroutines, which would
        // each send an action.
        StopAllCoroutines();
        战斗界面.Instance.GoToNode("自动战斗");
        IsEnableAuto = true;
        StartCoroutine(CheckInput());
    }

    public void DisableAuto()
    {
        Debug.LogFormat("auto disabled");
        IsEnableAuto = false;
        StopAllCoroutines();
        // Zeroed so the bound countdown does not keep showing a value from the stopped wait.
        AnimalAction.RemainSecond = 0;
        CharacterAction.RemainSecond = 0;
        // For any other stage the UI node is left as it is.
        if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.角色手动阶段)
        {
            战斗界面.Instance.GoToNode("人物手动指令");
        }

        if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.武将手动阶段)
        {
            战斗界面.Instance.GoToNode("武将手动指令");
        }
    }

    /// <summary>
    /// Reads the stage once at start and sends at most one action per run; a stage matching neither
    /// branch sends nothing. The saved fields are read only after the wait, so a SaveAction during
    /// it changes what is sent.
    /// </summary>
    IEnumerator CheckInput()
    {
        if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.角色手动阶段)
        {
            CharacterAction.RemainSecond = 1;
            // The loop runs once: RemainSecond goes from 1 to 0 after one second, then the
            // character action is sent.
            for (int i = 0; i < 1; i++)
            {
                yield return new WaitForSeconds(1.0f);
                CharacterAction.RemainSecond--;
            }
            战斗界面.Instance.SendAction(CharacterAction.FunctionName,
                CharacterAction.Seat, CharacterAction.InstructionType, CharacterAction.SkillId, CharacterAction.PropId, ObjectId.Empty);

        }
        else if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.武将手动阶段)
        {
            // The animal slot shows no countdown and is sent after 0.2 seconds.
            AnimalAction.RemainSecond = 0;

            yield return new WaitForSeconds(0.2f);
            战斗界面.Instance.SendAction(AnimalAction.FunctionName,
                AnimalAction.Seat, AnimalAction.InstructionType, AnimalAction.SkillId, AnimalAction.PropId, ObjectId.Empty);
        }
    }

	/// <summary>
	/// Writes only into the slot for the current stage; in any other stage the call changes
	/// nothing. A null or empty name is still stored, with HasFunctionName false.
	/// </summary>
	public void SaveAction(string displayName, CombatSeat seat, BattleInstructionType instructionType, byte skillId, short propId)
	{
        if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.角色手动阶段)
        {
			CharacterAction.SkillId = skillId;
			CharacterAction.Seat = seat;
			CharacterAction.InstructionType = instructionType;
            CharacterAction.PropId = propId;
			CharacterAction.FunctionName = displayName;
			CharacterAction.HasFunctionName = !string.IsNullOrEmpty(displayName);
        }

        if (战斗界面.Instance.inputStageTypeCode == InputStageTypeCode.武将手动阶段)
        {
            AnimalAction.SkillId = skillId;
			AnimalAction.Seat = seat;
            AnimalAction.InstructionType = instructionType;
            AnimalAction.PropId = propId;
			AnimalAction.FunctionName = displayName;
			AnimalAction.HasFunctionName = !string.IsNullOrEmpty(displayName);
        }
    }

	string _animalSprite;

	public string AnimalSprite
	{
		get
		{
			return _animalSprite;
		}
		set
		{
			SetProperty(ref _animalSprite, value);
		}
	}
}
