/*
 * Backs the ranked league panel: it holds the player's remaining count, rank and score, plus a
 * list of league entries, each with a challenge command. Showing the panel requests
 * GetActorChallengeLeagueInfoList. While the component is enabled, the RankLeaguePartakeList
 * sub-event fills the three values and rebuilds LeagueEntityList. Pressing a row's command sends
 * ChallengeLeaguePlayer with that row's member id. Hiding the panel sends
 * GetActorChallengePlayerInfo, and after a battle the panel loads its graph node.
 */
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class 视图_排位赛 : BaseViewModel<视图_排位赛>
{
    #region Int32 Binding
    //------------------------------------------------------------------------------------
    // Device可视化绑定代码，请勿删除，谢谢！
    //------------------------------------------------------------------------------------
    //------------------------------------------------------------------------------------
    /// <summary>
    /// "Created"
    /// Implementation of Property "RemainCount"
    /// </summary>
    /// <value xml:lang="zh">
    /// 请对属性"RemainCount"添加标记来控制属性值的浏览
    /// </value>
    private int _remainCount;
    /// <summary>
    /// Set from parameter 2 of the list event, read as a short and widened to int.
    /// </summary>
    public int RemainCount
    {
        get
        {
            return _remainCount;
        }

        set
        {
            SetProperty(ref _remainCount, value, "RemainCount");
        }
    }
    //------------------------------------------------------------------------------------
    /// <summary>
    /// "Created"
    /// Implementation of Property "MyRank"
    /// </summary>
    /// <value xml:lang="zh">
    /// 请对属性"MyRank"添加标记来控制属性值的浏览
    /// </value>
    private int _myRank;
    /// <summary>
    /// Set from parameter 3, also read as a short; when the key is absent, the previous rank stays.
    /// </summary>
    public int MyRank
    {
        get
        {
            return _myRank;
        }

        set
        {
            SetProperty(ref _myRank, value, "MyRank");
        }
    }
    //------------------------------------------------------------------------------------
    #endregion End of Int32 Binding

    #region Int16 Binding
    //------------------------------------------------------------------------------------
    // Device可视化绑定代码，请勿删除，谢谢！
    //------------------------------------------------------------------------------------
    //------------------------------------------------------------------------------------
    /// <summary>
    /// "Created"
    /// Implementation of Property "MyScore"
    /// </summary>
    /// <value xml:lang="zh">
    /// 请对属性"MyScore"添加标记来控制属性值的浏览
    /// </value>
    private short _myScore;
    /// <summary>
    /// A short, unlike RemainCount and MyRank, because parameter 4 is read straight into it as a
    /// short.
    /// </summary>
    public short MyScore
    {
        get
        {
            return _myScore;
        }

        set
        {
            SetProperty(ref _myScore, value, "MyScore");
        }
    }
    //------------------------------------------------------------------------------------
    #endregion End of Int16 Binding

    #region Byte Command
    //------------------------------------------------------------------------------------
    // Device可视化命令绑定代码，请勿删除，谢谢！
    //------------------------------------------------------------------------------------
    //------------------------------------------------------------------------------------
    /// <summary>
    /// "Created"
    /// Implementation of Property "TestCommand"
    /// </summary>
    /// <value xml:lang="zh">
    /// 请对属性"TestCommand"添加标记来控制属性值的浏览
    /// </value>
    private ICommand _testCommand;
    /// <summary>
    /// Created in OnStart with 点击了测试按钮 as its handler, so it is null until OnStart has run.
    /// </summary>
    public ICommand TestCommand
    {
        get
        {
            return _testCommand;
        }

        set
        {
            SetProperty(ref _testCommand, value, "TestCommand");
        }
    }
    //------------------------------------------------------------------------------------

    public void 测试打开面板()
    {
        // Sends the same request as OnShowStart, without waiting for the panel to show.
        NetworkFactory.SendOperationEvent(OperationEventCode.GetActorChallengeLeagueInfoList);
    }

    #endregion End of Byte Command

    protected override void OnStart()
    {
        Debug.LogFormat("OnStart");
        TestCommand = new DelegateCommand(点击了测试按钮);
    }

    /// <summary>
    /// Only logs the press.
    /// </summary>
    private void 点击了测试按钮()
    {
        Debug.LogFormat("点击了测试按钮");
    }

    /// <summary>
    /// Requests the league list on every show; LeagueEntityList is rebuilt when the list sub-event
    /// arrives.
    /// </summary>
    protected override void OnShowStart()
    {
        Debug.LogFormat("告诉页面打开了");
        NetworkFactory.SendOperationEvent(OperationEventCode.GetActorChallengeLeagueInfoList);
    }

    /// <summary>
    /// Run after a battle; it loads the graph node identified by the two strings.
    /// </summary>
    protected override void AfterBattle()
    {
        Debug.LogFormat("恢复排位赛界面");
        GraphNodeLoader.LoadNode("联赛", "排位赛");
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart()
    {
        // Each hide sends GetActorChallengePlayerInfo; no reply to it is handled in this class.
        NetworkFactory.SendOperationEvent(OperationEventCode.GetActorChallengePlayerInfo);
    }

    protected override void OnHideFinished()
    {
    }

    /// <summary>
    /// The listener is registered only while the component is enabled; OnDisable removes the same
    /// handler.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.RankLeaguePartakeList, On新联赛_挑战赛_参赛列表);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.RankLeaguePartakeList, On新联赛_挑战赛_参赛列表);
    }

    /// <summary>
    /// Applies a league list event: optional header values in keys 2 to 4, then the entry list in
    /// key 1.
    /// </summary>
    private void On新联赛_挑战赛_参赛列表(ExitGames.Client.Photon.EventData response)
    {
        Debug.LogFormat("On新联赛_挑战赛_参赛列表");

        // Logs every parameter key and value before parsing.
        foreach (KeyValuePair<byte, object> item in response.Parameters)
        {
            Debug.LogFormat("key={0},v={1}", item.Key, item.Value);
        }

        // Each header value is written only when its key is read, so a missing key keeps the
        // previous value rather than resetting it.
        if (GameUtils.TryReadDic(response.Parameters, 2, out short remainCount)) RemainCount = remainCount;

        if (GameUtils.TryReadDic(response.Parameters, 3, out short myRank)) MyRank = myRank;

        if (GameUtils.TryReadDic(response.Parameters, 4, out short myScore)) MyScore = myScore;

        // The list is cleared before key 1 is checked, so an event without a list empties the rows
        // but keeps the header values.
        LeagueEntityList.Clear();

        if (GameUtils.TryReadDic(response.Parameters, 1, out IList ll))
        {
            // Each element is a byte-keyed dictionary whose fields are read by key, with key 0 the
            // member id and key 18 the level.
            foreach (Dictionary<byte, object> item in ll)
            {
                LeagueEntityItemViewModel vm = new LeagueEntityItemViewModel();
                // Every field is optional; a missing key leaves the new row's property at its
                // default.
                if (GameUtils.TryReadDic(item, 1, out short score)) vm.Score = score;
                if (GameUtils.TryReadDic(item, 2, out ObjectId actorId)) vm.ActorId = actorId;
                if (GameUtils.TryReadDic(item, 3, out string actorName)) vm.ActorName = actorName;
                if (GameUtils.TryReadDic(item, 4, out short season)) vm.Season = season;
                if (GameUtils.TryReadDic(item, 8, out short rank)) vm.Rank = rank;
                if (GameUtils.TryReadDic(item, 12, out string factionName)) vm.FactionName = factionName;
                if (GameUtils.TryReadDic(item, 0, out ObjectId leagueMemberId)) vm.LeagueMemberId = leagueMemberId;
                if (GameUtils.TryReadDic(item, 18, out int level)) vm.Level = level;
                // vm is declared inside the loop, so each command captures its own row.
                vm.ChallengeCommand = new DelegateCommand(() => { OnClickLeagueChallenge(vm); });
                LeagueEntityList.Add(vm);
            }

            // Logs each rebuilt row; this runs only when key 1 was present.
            foreach (LeagueEntityItemViewModel item in LeagueEntityList)
            {
                Debug.LogFormat("{0},{1},{2},{3},{4},{5},{6}", item.Score, item.Rank, item.Season, item.ActorId, item.ActorName, item.Level, item.LeagueMemberId);
            }
        }
    }



    /// <summary>
    /// One league entry row; the list handler fills its properties and its challenge command.
    /// </summary>
    public class LeagueEntityItemViewModel : BindableObject
    {
        #region ObjectId Binding
        //------------------------------------------------------------------------------------
        private ObjectId _leagueMemberId;
        /// <summary>
        /// The id sent with the challenge operation, read from key 0.
        /// </summary>
        public ObjectId LeagueMemberId
        {
            get
            {
                return _leagueMemberId;
            }

            set
            {
                SetProperty(ref _leagueMemberId, value, "LeagueMemberId");
            }
        }
        //------------------------------------------------------------------------------------
        #endregion End of ObjectId Binding

        #region Int16 Binding
        //------------------------------------------------------------------------------------
        private short _score;
        public short Score
        {
            get
            {
                return _score;
            }

            set
            {
                SetProperty(ref _score, value, "Score");
            }
        }
        //------------------------------------------------------------------------------------
        #endregion End of Int16 Binding

        #region ObjectId Binding
        //------------------------------------------------------------------------------------
        private ObjectId _actorID;
        public ObjectId ActorId
        {
            get
            {
                return _actorID;
            }

            set
            {
                SetProperty(ref _actorID, value, "ActorId");
            }
        }
        //------------------------------------------------------------------------------------
        #endregion End of ObjectId Binding

        #region String Binding
        //------------------------------------------------------------------------------------
        private string _actorName;
        public string ActorName
        {
            get
            {
                return _actorName;
            }

            set
            {
                SetProperty(ref _actorName, value, "ActorName");
            }
        }
        //------------------------------------------------------------------------------------
        #endregion End of String Binding

        #region Int16 Binding
        //------------------------------------------------------------------------------------
        private short _season;
        public short Season
        {
            get
            {
                return _season;
            }

            set
            {
                SetProperty(ref _season, value, "Season");
            }
        }
        //------------------------------------------------------------------------------------
        private short _rank;
        public short Rank
        {
            get
            {
                return _rank;
            }

            set
            {
                SetProperty(ref _rank, value, "Rank");
            }
        }
        //------------------------------------------------------------------------------------
        #endregion End of Int16 Binding

        #region Int32 Binding
        //------------------------------------------------------------------------------------
        private int _level;
        public int Level
        {
            get
            {
                return _level;
            }

            set
            {
                SetProperty(ref _level, value, "Level");
            }
        }
        //------------------------------------------------------------------------------------
        #endregion End of Int32 Binding

        #region String Binding
        //------------------------------------------------------------------------------------
        private string _factionName;
        public string FactionName
        {
            get
            {
                return _factionName;
            }

            set
            {
                SetProperty(ref _factionName, value, "FactionName");
            }
        }
        //------------------------------------------------------------------------------------
        #endregion End of String Binding

        #region Byte Command
        //------------------------------------------------------------------------------------
        // Device可视化命令绑定代码，请勿删除，谢谢！
        //------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "ChallengeCommand"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"ChallengeCommand"添加标记来控制属性值的浏览
        /// </value>
        private ICommand _clickCommand;
        /// <summary>
        /// Backed by _clickCommand, but notifications use the name "ChallengeCommand" passed to
        /// SetProperty.
        /// </summary>
        public ICommand ChallengeCommand
        {
            get
            {
                return _clickCommand;
            }

            set
            {
                SetProperty(ref _clickCommand, value, "ChallengeCommand");
            }
        }
        //------------------------------------------------------------------------------------

        #endregion
    }

    /// <summary>
    /// Rows for the league list, cleared on each list event.
    /// </summary>
    public ObservableList<LeagueEntityItemViewModel> LeagueEntityList { get; set; } = new ObservableList<LeagueEntityItemViewModel>();

    private void OnClickLeagueChallenge(LeagueEntityItemViewModel vm)
    {
        Debug.LogFormat("你点击了{0}", vm.Score);
        // Sends the row's LeagueMemberId, not its ActorId, as the challenge target.
        NetworkFactory.SendOperationEvent(OperationEventCode.ChallengeLeaguePlayer, vm.LeagueMemberId);
    }
}
