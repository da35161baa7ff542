/*
 * Backs a ladder screen. When it is shown it sends one request, and four server events then fill
 * the three remaining-count properties, the current player's rank, a page of the rank list and the
 * battle log. Rank pages carry 1-based page and region numbers, which are stored 0-based in
 * SelectedRegionId and MyRegionId, and IsSameRegion records whether the two match. Switching
 * region, or returning to one's own, sends the 0-based id plus 1 back. Matching runs as a
 * coroutine that waits one to five seconds and then sends the match request, while the Matching
 * flag blocks a second start.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class 视图_天梯赛 : BaseViewModel<视图_天梯赛>
{

    /// <summary>
    /// RemainAmount, RemainBuyAmount and RemainBuyLimitAmount are written only by the 6201 event
    /// handler, from keys 1, 2 and 3.
    /// </summary>
    int _remainAmount;
    public int RemainAmount
    {
        get
        {
            return _remainAmount;
        }
        set
        {
            SetProperty(ref _remainAmount, value);
        }
    }

    int _remainBuyAmount;
    public int RemainBuyAmount
    {
        get
        {
            return _remainBuyAmount;
        }
        set
        {
            SetProperty(ref _remainBuyAmount, value);
        }
    }

    int _remainBuyLimitAmount;
    public int RemainBuyLimitAmount
    {
        get
        {
            return _remainBuyLimitAmount;
        }
        set
        {
            SetProperty(ref _remainBuyLimitAmount, value);
        }
    }

    bool _matching;
    /// <summary>
    /// True from the coroutine's first step until it sends its request or 停止匹配 runs; 开始匹配 does
    /// nothing while this is set.
    /// </summary>
    public bool Matching // 是否匹配中
    {
        get
        {
            return _matching;
        }
        set
        {
            SetProperty(ref _matching, value);
        }
    }
    /// <summary>
    /// Cleared and refilled on each rank-list event, so it holds one page at a time.
    /// </summary>
    public ObservableList<RankItemViewModel> RankList { get; set; } = new ObservableList<RankItemViewModel>();

    /// <summary>
    /// Cleared and refilled on each battle-log event.
    /// </summary>
    public ObservableList<BattleLogItemViewModel> BattleLogList { get; set; } = new ObservableList<BattleLogItemViewModel>();

    public class BattleLogItemViewModel : BindableObject
    {
        /// <summary>
        /// Plain field with no change notification; only the click command reads it.
        /// </summary>
        public ObjectId BattleId;
        DateTime _createdAt;
        public DateTime CreatedAt
        {
            get
            {
                return _createdAt;
            }
            set
            {
                SetProperty(ref _createdAt, value);
            }
        }

        int _level;
        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                SetProperty(ref _level, value);
            }
        }
        int _stage;
        public int Stage
        {
            get
            {
                return _stage;
            }
            set
            {
                SetProperty(ref _stage, value);
            }
        }

        bool _isWin;
        public bool IsWin
        {
            get
            {
                return _isWin;
            }
            set
            {
                SetProperty(ref _isWin, value);
            }
        }
        string _playerName;
        public string PlayerName
        {
            get
            {
                return _playerName;
            }
            set
            {
                SetProperty(ref _playerName, value);
            }
        }

        string _stepName;
        public string StepName
        {
            get
            {
                return _stepName;
            }
            set
            {
                SetProperty(ref _stepName, value);
            }
        }
        string _serverName;
        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                SetProperty(ref _serverName, value);
            }
        }

        ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get
            {
                return _clickCommand;
            }
            set
            {
                SetProperty(ref _clickCommand, value);
            }
        }
    }

    public class RankItemViewModel : BindableObject
    {
        int _rank;
        public int Rank
        {
            get
            {
                return _rank;
            }
            set
            {
                SetProperty(ref _rank, value);
            }
        }

        string _playerName;
        public string PlayerName
        {
            get
            {
                return _playerName;
            }
            set
            {
                SetProperty(ref _playerName, value);
            }
        }

        string _stepName;
        public string StepName
        {
            get
            {
                return _stepName;
            }
            set
            {
                SetProperty(ref _stepName, value);
            }
        }
        string _serverName;
        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                SetProperty(ref _serverName, value);
            }
        }
        int _score;
        public int Score
        {
            get
            {
                return _score;
            }
            set
            {
                SetProperty(ref _score, value);
            }
        }
    }

    /// <summary>
    /// Created once and never replaced; the my-rank handler overwrites its properties in place, so
    /// bindings to MyRank keep the same object.
    /// </summary>
    public RankItemViewModel MyRank { get; set; } = new RankItemViewModel();

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener((SubEventCode)6202, On天梯赛_我的排名);
        NetworkFactory.AddSubEventListener((SubEventCode)6203, On天梯赛_天梯排行);
        NetworkFactory.AddSubEventListener((SubEventCode)6201, On天梯赛_刷新次数);
        NetworkFactory.AddSubEventListener((SubEventCode)6204, On天梯赛_战报列表);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener((SubEventCode)6202, On天梯赛_我的排名);
        NetworkFactory.RemoveSubEventListener((SubEventCode)6203, On天梯赛_天梯排行);
        NetworkFactory.RemoveSubEventListener((SubEventCode)6201, On天梯赛_刷新次数);
        NetworkFactory.RemoveSubEventListener((SubEventCode)6204, On天梯赛_战报列表);
    }

    void On天梯赛_刷新次数(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters,1,out int remain);
        GameUtils.TryReadDic(response.Parameters,2,out int buy);
        GameUtils.TryReadDic(response.Parameters,3,out int buy_limit);

        RemainAmount=remain;
        RemainBuyAmount=buy;
        RemainBuyLimitAmount=buy_limit;
    }

    void On天梯赛_天梯排行(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters,1,out IList list);

        GameUtils.TryReadDic(response.Parameters,2,out byte page);

        GameUtils.TryReadDic(response.Parameters,3,out byte region);

        RankList.Clear();
        // The foreach casts each list element to Dictionary<byte, object>, so an element of any
        // other type throws InvalidCastException.
        foreach (Dictionary<byte, object> one in list)
        {
            var obj = new HighLadderRaceEntityContract();
            Hope.Common.Protocol.NetworkDataContract<HighLadderRaceEntityContract>.Deserialize(one,obj);

            var vm = new RankItemViewModel();
            vm.Rank = obj.rank;
            vm.Score = obj.score;
            vm.PlayerName = obj.actorName;
            vm.ServerName = obj.serverName;
            vm.StepName = ((SectionEnum)obj.sectionId).ToString();
            // Entries in section 4 ranked 3 or better get a fixed label in place of the section's
            // enum name; for example, rank 2 gets the label and rank 4 keeps the name. MyRank gets
            // no such override.
            if (obj.sectionId==4)
            {
                if (obj.rank<=3)
                {
                    vm.StepName = "无敌爸爸";
                }
            }
            RankList.Add(vm);
        }

        // Page and region arrive 1-based and are stored 0-based. For example, page 2 and region 1
        // give SelectedRegionId 1 and MyRegionId 0, so IsSameRegion becomes false. A value of 0
        // gives -1, since the byte is promoted to int before the subtraction.
        Debug.LogFormat("-------------- On天梯赛_天梯排行 {0},{1}",page-1,region-1);
            MyRegionId=region-1;
            SelectedRegionId=page-1;
        if (_selectedRegionId == _myRegionId)
        {
            IsSameRegion = true;
        }
        else
        {
            IsSameRegion = false;
        }
    }

    // 收到我的天梯赛数据
    void On天梯赛_我的排名(EventData response)
    {
        var c = new HighLadderRaceEntityContract();
        // Unlike the list handlers, this reads the contract from the top-level parameter
        // dictionary itself, not from a list under key 1.
        Hope.Common.Protocol.NetworkDataContract<HighLadderRaceEntityContract>.Deserialize(response.Parameters,c);

        Debug.LogFormat("On天梯赛_我的排名 ---- 收到了 "+c.score);
        MyRank.Rank = c.rank;
        MyRank.Score = c.score;
        MyRank.PlayerName = c.actorName;
        MyRank.ServerName = c.serverName;
        MyRank.StepName = ((SectionEnum)c.sectionId).ToString();
    }

    void On天梯赛_战报列表(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters,1,out IList list);
        BattleLogList.Clear();
        foreach (Dictionary<byte, object> one in list)
        {
            var obj = new HighLadderBattleLogContract();
            Hope.Common.Protocol.NetworkDataContract<HighLadderBattleLogContract>.Deserialize(one,obj);
            var vm = new BattleLogItemViewModel();

            vm.Level = obj.Level;
            vm.Stage = obj.Stage;
            vm.StepName=obj.Section.ToString();
            vm.CreatedAt = obj.CreatedAt;
            vm.PlayerName = obj.PlayerName;
            vm.ServerName = obj.ServerName;
            vm.BattleId = obj.BattleId;
            vm.IsWin = obj.IsWin;

            // The lambda captures this vm, so each entry's command sends that entry's own
            // BattleId.
            vm.ClickCommand=new DelegateCommand(()=>OnClickBattleLog(vm));
            BattleLogList.Add(vm);
        }
    }

    void OnClickBattleLog(BattleLogItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent((OperationEventCode)5001,vm.BattleId);
    }

    void On天梯赛_玩家列表(EventData response)
    {

    }

    protected override void OnStart()
    {

    }

    protected override void OnShowStart()
    {
        // 自动请求天梯赛数据
          NetworkFactory.SendOperationEvent((OperationEventCode)6200);
    }

    protected override void OnShowFinished()
    {

    }

    protected override void OnHideStart()
    {

    }

    protected override void OnHideFinished()
    {

    }

    public void 开始匹配()
    {
        // This check blocks a second coroutine; StartCoroutine runs _匹配 up to its first yield at
        // once, so Matching is already true when StartCoroutine returns.
        if (Matching) return;
        StartCoroutine(_匹配());
        Debug.LogFormat("SelectedRegionId is "+SelectedRegionId);
    }

    public void 停止匹配()
    {
        // This stops every coroutine this component is running, not only matching. If it lands
        // during the wait, the match request is never sent, and Matching must be cleared here
        // because the coroutine never reaches its own reset.
        StopAllCoroutines();
        Matching = false;
    }

    public void 返回我的赛区()
    {
        Debug.LogFormat("返回我的赛区:"+MyRegionId);
        // Sends the 0-based MyRegionId as a 1-based byte; for example, 0 becomes 1.
        NetworkFactory.SendOperationEvent((OperationEventCode)6204,(byte)(MyRegionId+1));
    }

    public void 购买次数()
    {
        NetworkFactory.SendOperationEvent((OperationEventCode)6202);
    }

    IEnumerator _匹配()
    {
        Matching = true;
        // Next(1, 6) excludes its upper bound, so the wait is a whole number of seconds from 1 to
        // 5; seeding from a new Guid's hash gives each call its own seed.
        int delay = new System.Random(Guid.NewGuid().GetHashCode()).Next(1, 6);
        yield return new WaitForSeconds(delay);
        NetworkFactory.SendOperationEvent((OperationEventCode)6201);
        // Cleared right after the send, without waiting for any reply.
        Matching = false;
    }


    bool _isSameRegion;
    /// <summary>
    /// Both region ids are kept 0-based; only the rank-list handler sets them, from the event's
    /// 1-based bytes.
    /// </summary>
    int _selectedRegionId;
    int _myRegionId;

    public int SelectedRegionId
    {
        get
        {
            return _selectedRegionId;
        }
        set
        {
            SetProperty(ref _selectedRegionId, value);
        }
    }

    public int MyRegionId
    {
        get
        {
            return _myRegionId;
        }
        set
        {
            SetProperty(ref _myRegionId, value);
        }
    }

    public bool IsSameRegion
    {
        get
        {
            return _isSameRegion;
        }
        set
        {
            SetProperty(ref _isSameRegion, value);
        }
    }

    /// <summary>
    /// rid is 0-based like the stored ids. IsSameRegion updates at once, but the list is requested
    /// only when rid differs from SelectedRegionId; for example, rid 2 with SelectedRegionId 0
    /// sends op 6204 with byte 3. SelectedRegionId itself changes only when the rank-list event
    /// arrives.
    /// </summary>
    public void OnRegionChanged(int rid)
    {
        Debug.LogFormat("-------------- OnRegionChanged {0},{1},{2}",rid,SelectedRegionId,MyRegionId);
        if (rid == MyRegionId)
        {
            IsSameRegion = true;
        }
        else
        {
            IsSameRegion = false;
        }

        if (rid != SelectedRegionId)
        {
            NetworkFactory.SendOperationEvent((OperationEventCode)6204,(byte)(rid+1));
        }
    }
}
