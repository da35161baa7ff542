/*
 * Drives the imperial-city battle screen: tab and red-dot state, the general picker, rally state,
 * and observable lists of marches, ranks and battle reports. Network sub-events subscribed in
 * OnEnable fill these lists through full-refresh, add, update and delete handlers, keyed by
 * ObjectId. A coroutine started in OnStart ticks every list and the rally countdown once per
 * second, so countdown text is computed locally between server updates. Button methods only send
 * operation events and set local flags; the results arrive later through the subscribed handlers,
 * which replace or patch the lists.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class 视图_皇城争夺战 : BaseViewModel<视图_皇城争夺战>
{
    /// <summary>
    /// Records why the general picker was opened. 确认发起进攻 reads it to choose the request: only 加入集结
    /// sends the join-rally operation, while 发起进攻 and 发起集结 both send 开始皇城争霸.
    /// </summary>
    public enum FreeAnimalPurpose : byte
    {
        发起进攻,
        发起集结,
        加入集结,
    }

    /// <summary>
    /// ClickPageTab maps tab names onto these members with Enum.TryParse, so the strings sent by
    /// the UI must match the member names exactly.
    /// </summary>
    public enum KingBattlePageTab : byte
    {
        长安,
        战场, // 进攻 + 防守
        战报,
        我的,// 我的部队 + 我的集结
    }

    /// <summary>
    /// 我的部队_红点
    /// </summary>
    private bool _我的部队红点;
    /// <summary>
    /// Set by the 我的部队 add handler and cleared when the 我的 tab is opened.
    /// </summary>
    public bool 我的部队红点
    {
        get => _我的部队红点;
        set => SetProperty(ref _我的部队红点, value);
    }
    /// <summary>
    /// 战场_红点
    /// </summary>
    private bool _战场红点;
    /// <summary>
    /// Set by the add handlers of the defence, marching, waiting and attacking lists, and cleared
    /// when the 战场 tab is opened.
    /// </summary>
    public bool 战场红点
    {
        get => _战场红点;
        set => SetProperty(ref _战场红点, value);
    }
    /// <summary>
    /// 战报_红点
    /// </summary>
    private bool _战报红点;
    /// <summary>
    /// Set whenever 添加战报 runs, including for a report that is already listed, and cleared when the
    /// 战报 tab is opened.
    /// </summary>
    public bool 战报红点
    {
        get => _战报红点;
        set => SetProperty(ref _战报红点, value);
    }
    /// <summary>
    /// 集结中 - 所在帮派名称
    /// </summary>
    private string _factionName;
    /// <summary>
    /// Filled from key 2 of the 刷新长安 event, which also recomputes ShowFactionName from it.
    /// </summary>
    public string FactionName
    {
        get => _factionName;
        set => SetProperty(ref _factionName, value);
    }        
    
    /// <summary>
    /// 是否显示所在帮派名称
    /// </summary>
    private bool _showFactionName;
    /// <summary>
    /// True only when FactionName is non-empty after a 刷新长安 event; null and the empty string both
    /// hide the name.
    /// </summary>
    public bool ShowFactionName
    {
        get => _showFactionName;
        set => SetProperty(ref _showFactionName, value);
    }        
    
    /// <summary>
    /// 集结中 - 是否已经开始集结
    /// </summary>
    private bool _集结已创建;
    /// <summary>
    /// Turned on by the rally full refresh and off by the cancel event. The other rally fields are
    /// not reset on cancel.
    /// </summary>
    public bool 集结已创建
    {
        get => _集结已创建;
        set => SetProperty(ref _集结已创建, value);
    }
    /// <summary>
    /// 集结中 - 集结发起人姓名
    /// </summary>
    private string _集结发起人;
    public string 集结发起人
    {
        get => _集结发起人;
        set => SetProperty(ref _集结发起人, value);
    }
    /// <summary>
    /// 集结中 - 剩余时间
    /// </summary>
    private string _集结剩余时间描述;
    /// <summary>
    /// Rewritten every tick by 更新集结时间: the formatted remainder while time is left in the 集结中 or 返回中
    /// states, otherwise the arrival text.
    /// </summary>
    public string 集结剩余时间描述
    {
        get => _集结剩余时间描述;
        set => SetProperty(ref _集结剩余时间描述, value);
    }
    /// <summary>
    /// 集结中 - 集结剩余时间
    /// </summary>
    private int _集结剩余时间;
    /// <summary>
    /// Seeded from the rally contract's Second on each full refresh, then lowered by one per tick
    /// until it stops at zero.
    /// </summary>
    public int 集结剩余时间
    {
        get => _集结剩余时间;
        set => SetProperty(ref _集结剩余时间, value);
    }
    /// <summary>
    /// 集结中 - 集结状态
    /// </summary>
    private KingBattleStatus _集结状态;
    /// <summary>
    /// Decides in 更新集结时间 whether the remainder is shown or replaced by the arrival text.
    /// </summary>
    public KingBattleStatus 集结状态
    {
        get => _集结状态;
        set => SetProperty(ref _集结状态, value);
    }

    private bool _显示我的武将;
    /// <summary>
    /// 显示全部武将界面
    /// </summary>
    public bool 显示我的武将
    {
        // Set by the attack and join-rally buttons, and cleared on confirm or close; it controls
        // the panel that lists AnimalList.
        get => _显示我的武将;
        set => SetProperty(ref _显示我的武将, value);
    }

    private bool _显示部队详情;
    /// <summary>
    /// 显示部队详情界面
    /// </summary>
    public bool 显示部队详情
    {
        // Turned on by clicking a march row, whose detail request later fills 部队武将列表.
        get => _显示部队详情;
        set => SetProperty(ref _显示部队详情, value);
    }

    private string _部队领导名;
    /// <summary>
    /// 显示部队详情时，记录当前的部队领导名 - 用于过滤人物
    /// </summary>
    public string 部队领导名
    {
        // Written by MarchItemViewModel.OnClickCommand with the clicked row's leader just before
        // the detail request is sent.
        get => _部队领导名;
        set => SetProperty(ref _部队领导名, value);
    }

    private FreeAnimalPurpose _可用武将目的;

    public FreeAnimalPurpose 可用武将目的
    {
        get => _可用武将目的;
        set => SetProperty(ref _可用武将目的, value);
    }

    private KingBattlePageTab _pageTab;

    public KingBattlePageTab PageTab
    {
        get => _pageTab;
        set => SetProperty(ref _pageTab, value);
    }

    /// <summary>
    /// An unrecognised name falls back to 长安. Enum.TryParse also accepts numeric strings, so "1"
    /// selects 战场, while a number outside the members parses without matching any branch below.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        if (Enum.TryParse(tabName, out KingBattlePageTab tab))
        {
            PageTab = tab;
        }
        else
        {
            PageTab = KingBattlePageTab.长安;
        }

        // The 我的 and 战报 tabs request fresh data on every open before clearing their dot. 战场 only
        // clears its dot, because its lists are pushed by events; 长安 does nothing here, since its
        // data is requested in OnShowStart.
        if (PageTab == KingBattlePageTab.我的)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.请求我的部队皇城争霸);
            我的部队红点 = false;
        }
        else if (PageTab == KingBattlePageTab.战场)
        {
            战场红点 = false;
        }
        else if (PageTab == KingBattlePageTab.战报)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.请求战报列表皇城争霸);
            战报红点 = false;
        }
    }

    /// <summary>
    /// Acts as a toggle, not a plain select-all. Starting from false, the first press sets
    /// SelectedAll to true and selects every row; the next press deselects them all. Clicking
    /// single rows never updates SelectedAll, so after manual selection one press may seem to do
    /// nothing.
    /// </summary>
    public void 全选我的武将()
    {
        SelectedAll = !SelectedAll;
        // Only AnimalList is affected; rows in 部队武将列表 keep their own selection.
        foreach (var animal in AnimalList)
        {
            animal.Selected = SelectedAll;
        }
    }

   

    private bool _selectedAll = false;

    public bool SelectedAll
    {
        get => _selectedAll;
        set => SetProperty(ref _selectedAll, value);
    }

    /// <summary>
    /// Opens the picker for a direct attack and resets the toggle. The rows themselves are replaced
    /// when the available-generals event arrives, so earlier selections do not carry over.
    /// </summary>
    public void 点击发起进攻按钮()
    {
        显示我的武将 = true;
        可用武将目的 = FreeAnimalPurpose.发起进攻;
        SelectedAll = false;
        NetworkFactory.SendOperationEvent(OperationEventCode.派遣武将_请求_全部可用武将_皇城争霸);
    }

    /// <summary>
    /// The picker is hidden before validation, so it closes even when nothing was selected and only
    /// the bubble message appears.
    /// </summary>
    public void 确认发起进攻()
    {
        显示我的武将 = false;
        var animalIdList = new List<ObjectId>();
        // Ids are collected in list order, one for each selected row, and sent as an array.
        foreach (var animal in AnimalList)
        {
            if (animal.Selected)
            {
                animalIdList.Add(animal.Id);
            }
        }

        if (animalIdList.Count > 0)
        {
            if (可用武将目的 == FreeAnimalPurpose.加入集结)
            {
                // joinKingBattle
                NetworkFactory.SendOperationEvent(OperationEventCode.加入皇城争霸_集结, animalIdList.ToArray());
            }
            else
            {
                NetworkFactory.SendOperationEvent(OperationEventCode.开始皇城争霸, animalIdList.ToArray());
            }
        }
        else
        {
            视图_冒泡消息.ShowMessage("请选择至少一个武将");
        }
    }
    public void 点击发起集结按钮()
    {
        // These rally buttons send parameterless requests and change no local state; the rally
        // fields change only in the rally event handlers.
        NetworkFactory.SendOperationEvent(OperationEventCode.创建皇城争霸_集结);
    }
    public void 点击取消集结按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.取消皇城争霸_集结请求);
    }
    public void 点击加速集结按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.加速皇城争霸_集结请求);
    }
    public void 点击加入集结按钮()
    {
        // Same flow as the attack button, except that confirming sends the join-rally operation
        // instead.
        显示我的武将 = true;
        可用武将目的 = FreeAnimalPurpose.加入集结;
        SelectedAll = false;
        NetworkFactory.SendOperationEvent(OperationEventCode.派遣武将_请求_全部可用武将_皇城争霸);
    }
    public void 关闭我的武将()
    {
        显示我的武将 = false;
    }
    public void 关闭部队详情()
    {
        显示部队详情 = false;
    }

    /// <summary>
    /// Waits one second, ticks every countdown list and then the rally time, and schedules a fresh
    /// run of itself. An exception thrown while ticking is caught and discarded, so the remaining
    /// ticks of that second are skipped but the next cycle is still scheduled.
    /// </summary>
    private IEnumerator TimeCountDown()
    {
        yield return new WaitForSeconds(1);
        try
        {
            // The lists are enumerated while ticking, so handlers that add or remove rows are
            // expected to run outside this loop, on the same main thread between frames.
            foreach (var march in 行军中列表)
            {
                march.Tick();
            }
            foreach (var march in 等待中列表)
            {
                march.Tick();
            }
            foreach (var march in 进攻中列表)
            {
                march.Tick();
            }
            foreach (var march in 防守中列表)
            {
                march.Tick();
            }
            foreach (var march in 我的部队)
            {
                march.Tick();
            }
            foreach (var march in 集结目的地)
            {
                march.Tick();
            }
            // Rank rows count up while active, whereas the march lists above count down.
            foreach (var item in 帮派排行)
            {
                item.Tick();
            }
            更新集结时间();
        }
        catch (Exception)
        {
            
        }
        // Rescheduling after the try keeps the one-second cycle going. Each cycle is a new
        // coroutine, which Unity stops along with the others on this object when its GameObject is
        // deactivated.
        StartCoroutine(TimeCountDown());
    }

    /// <summary>
    /// Decrements first, then formats. With 2 seconds left the next tick shows the remainder for 1;
    /// with 1 second left it drops to 0, neither branch applies, and the text becomes arrival. Any
    /// status other than 集结中 or 返回中 shows arrival even with time left.
    /// </summary>
    private void 更新集结时间()
    {
        if (集结剩余时间 > 0)
        {
            集结剩余时间--;
        }
        if (集结状态 == KingBattleStatus.集结中 && 集结剩余时间 > 0)
        {
            集结剩余时间描述 = GameUtils.SecondFormat(集结剩余时间);
            return;
        }

        if (集结状态 == KingBattleStatus.返回中 && 集结剩余时间 > 0)
        {
            集结剩余时间描述 = GameUtils.SecondFormat(集结剩余时间);
            return;
        }
        集结剩余时间描述 = "已抵达";
    }


    protected override void OnStart()
    {
        // The only place the tick loop is started, so every countdown in this view depends on
        // OnStart having run.
        StartCoroutine(TimeCountDown());
    }

    protected override void OnShowStart()
    {
        // Sent every time the view is shown; the 长安 ranking and faction name are rebuilt by the
        // 刷新长安 handler.
        NetworkFactory.SendOperationEvent(OperationEventCode.刷新长安信息);
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart()
    {
        // 进入主场景 离开界面时，同时离开分区
        NetworkFactory.SendOperationEvent(OperationEventCode.离开分区);
    }

    protected override void OnHideFinished()
    {
    }

    /// <summary>
    /// Reads key 1 as a list of dictionaries, deserialises each into a KingBattleAnimalContract,
    /// and rebuilds AnimalList from them. Entries whose AnimalType has no match in
    /// AnimalObject.ItemList are skipped, so the row count can be lower than the number received.
    /// </summary>
    private void On皇城争夺战_可用武将列表(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList animalArray);
        
        // Clearing first makes the list mirror only the latest response and discards any previous
        // selection.
        AnimalList.Clear();
        
        foreach (Dictionary<byte, object> item in animalArray)
        {
            var contract = new KingBattleAnimalContract();
            NetworkDataContract<KingBattleAnimalContract>.Deserialize(item, contract);
            var vm = new AttackMemberViewModel(contract.Star, contract.Power);
            // Linear search of the animal catalogue by type id; the first match supplies the
            // prefab model and its name.
            var animal = AnimalObject.ItemList.FirstOrDefault(p => p.Id == contract.AnimalType);
            if (animal != null)
            {

                vm.Id = contract.Id;
                vm.ModelMeta = animal.PrefabModel;
                vm.ModelName = animal.PrefabModel.Name;
                vm.AnimalName = contract.Name;
                // The lambda captures this row's vm, so each row's command toggles only that row.
                vm.SelectCommand = new DelegateCommand(() => { OnClickSelectCommand(vm); });
                AnimalList.Add(vm);
            }
        }
        Debug.LogFormat("AnimalList is " + AnimalList.Count);
    }

    private void OnClickSelectCommand(AttackMemberViewModel vm)
    {
        // Flips a single row; SelectedAll is left as it is.
        vm.Selected = !vm.Selected;
    }

    #region 部队武将列表
    /// <summary>
    /// 部队武将列表
    /// </summary>
    public ObservableList<AttackMemberViewModel> AnimalList { get; } =
        new ObservableList<AttackMemberViewModel>();
    #endregion

    #region 行军中列表

    /// <summary>
    /// 行军中列表
    /// </summary>
    public ObservableList<MarchItemViewModel> 行军中列表 { get; } =
        new ObservableList<MarchItemViewModel>();

    #endregion

    #region 等待中列表

    /// <summary>
    /// 等待中列表
    /// </summary>
    public ObservableList<MarchItemViewModel> 等待中列表 { get; } =
        new ObservableList<MarchItemViewModel>();

    #endregion

    #region 进攻中列表

    /// <summary>
    /// 进攻中列表
    /// </summary>
    public ObservableList<MarchItemViewModel> 进攻中列表 { get; } =
        new ObservableList<MarchItemViewModel>();

    #endregion
    
    #region 防守中列表

    /// <summary>
    /// 防守中列表
    /// </summary>
    public ObservableList<MarchItemViewModel> 防守中列表 { get; } =
        new ObservableList<MarchItemViewModel>();

    #endregion
    #region 我的部队


    /// <summary>
    /// 我的部队武将列表
    /// </summary>
    public ObservableList<MarchItemViewModel> 我的部队 { get; } =
        new ObservableList<MarchItemViewModel>();

    #endregion


    #region 集结队列


    /// <summary>
    /// 集结队列
    /// </summary>
    public ObservableList<MarchItemViewModel> 集结目的地 { get; } =
        new ObservableList<MarchItemViewModel>();

    #endregion

    /// <summary>
    /// One march or troop row built from a KingBattleMarchContract. Setup copies the server fields
    /// and is reused by the update handlers, so an existing row keeps its commands and bindings.
    /// Tick counts Second down locally between updates and renders TimeStr.
    /// </summary>
    public class MarchItemViewModel : BindableObject
    {
        private ObjectId _id;

        public ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        private ICommand _speedCommand;

        public ICommand SpeedCommand
        {
            get => _speedCommand;
            set => SetProperty(ref _speedCommand, value);
        }

        private ICommand _backCommand;

        public ICommand BackCommand
        {
            get => _backCommand;
            set => SetProperty(ref _backCommand, value);
        }

        /// <summary>
        /// Setup runs before the commands are created. Commands are created only here, so later
        /// Setup calls refresh the data without replacing them.
        /// </summary>
        public MarchItemViewModel(KingBattleMarchContract marchContract)
        {
            Setup(marchContract);
            SpeedCommand = new DelegateCommand(OnClickSpeedCommand);
            BackCommand = new DelegateCommand(OnClickBackCommand);
            ClickCommand = new DelegateCommand(OnClickCommand);
        }

        private void OnClickCommand()
        {
            // Reaches the screen through its static Instance. It opens the detail panel and
            // records the leader before requesting the troop detail by this row's Id.
            视图_皇城争夺战.Instance.显示部队详情 = true;
            视图_皇城争夺战.Instance.部队领导名 = LeaderName;
            NetworkFactory.SendOperationEvent(OperationEventCode.打开集结详情皇城争霸, Id);
        }

        private void OnClickBackCommand()
        {
            // Sends only the row Id; the list change comes back through the delete or update
            // handlers.
            NetworkFactory.SendOperationEvent(OperationEventCode.召回皇城争霸, Id);
        }

        private void OnClickSpeedCommand()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.加速皇城争霸, Id);
        }

        private string _leaderName;

        public string LeaderName
        {
            get => _leaderName;
            set => SetProperty(ref _leaderName, value);
        }
        private string _factionName;

        public string FactionName
        {
            get => _factionName;
            set => SetProperty(ref _factionName, value);
        }

        private int _totalPower;

        public int TotalPower
        {
            get => _totalPower;
            set => SetProperty(ref _totalPower, value);
        }

        private int _animalAmount;

        public int AnimalAmount
        {
            get => _animalAmount;
            set => SetProperty(ref _animalAmount, value);
        }

        private int _second;

        /// <summary>
        /// Remaining seconds as last reported by the server, lowered by one per Tick and
        /// overwritten on every Setup.
        /// </summary>
        public int Second
        {
            get => _second;
            set => SetProperty(ref _second, value);
        }

        private bool _isGroup;

        public bool IsGroup
        {
            get => _isGroup;
            set => SetProperty(ref _isGroup, value);
        }

        private string _timeStr;

        /// <summary>
        /// Neither the constructor nor Setup writes this, so a new row has no time text until its
        /// first Tick, up to a second later. A row created with Second at zero never gets any text.
        /// </summary>
        public string TimeStr
        {
            get => _timeStr;
            set => SetProperty(ref _timeStr, value);
        }
        private KingBattleStatus _status;

        public KingBattleStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }


        /// <summary>
        /// Copies every server field except TimeStr, which keeps its old text until the next Tick
        /// recomputes it from the new Second.
        /// </summary>
        public void Setup(KingBattleMarchContract marchContract)
        {
            Id = marchContract.Id;
            LeaderName = marchContract.OwnerName;
            FactionName = marchContract.FactionName;
            Second = marchContract.Second;
            AnimalAmount = marchContract.AnimalAmount;
            Status = marchContract.Status;
            IsGroup = marchContract.IsGroup;
            TotalPower = marchContract.TotalPower;
        }
        /// <summary>
        /// From 2 seconds, one tick leaves 1 and shows its formatted value; the next tick reaches 0
        /// and shows the arrival text. After that the text never changes, because Tick only acts
        /// while Second is positive.
        /// </summary>
        public void Tick()
        {
            if (Second > 0)
            {
                Second--;
                if (Second <= 0)
                {
                    TimeStr = "已抵达";
                }
                else
                {
                    TimeStr = GameUtils.SecondFormat(Second);
                }
            }
        }
    }





    #region 帮派排行榜


    /// <summary>
    /// 帮派排行
    /// </summary>
    public ObservableList<RankItemViewModel> 帮派排行 { get; } =
        new ObservableList<RankItemViewModel>();

    #endregion
    /// <summary>
    /// One faction ranking row whose Second counts upward once per tick, but only while Active is
    /// true. Rows are rebuilt wholesale by the 刷新长安 handler.
    /// </summary>
    public class RankItemViewModel : BindableObject
    {
        public RankItemViewModel(int second)
        {
            Second = second;
            // Unlike march rows, the text is rendered at construction, so a new row shows its time
            // immediately; for example 100 is formatted now and becomes 101 on the next tick if
            // active.
            TimeStr = GameUtils.SecondFormat(Second);
        }
        private string _factionName;

        public string FactionName
        {
            get => _factionName;
            set => SetProperty(ref _factionName, value);
        }

        private int _second;

        public int Second
        {
            get => _second;
            set => SetProperty(ref _second, value);
        }
        private bool _active;

        public bool Active
        {
            get => _active;
            set => SetProperty(ref _active, value);
        }

        private string _timeStr;

        public string TimeStr
        {
            get => _timeStr;
            set => SetProperty(ref _timeStr, value);
        }

        public void Tick()
        {
            // Inactive rows keep both their count and their text frozen.
            if (Active)
            {
                Second++;
                TimeStr = GameUtils.SecondFormat(Second);
            }
        }
    }

    #region 部队队伍武将列表

    /// <summary>
    /// 部队队伍详情中的武将列表
    /// </summary>
    public ObservableList<AttackMemberViewModel> 部队武将列表 { get; } =
        new ObservableList<AttackMemberViewModel>();

    #endregion

    #region 请求部队队伍详情

    /// <summary>
    /// Same construction as the available-generals handler, but it fills 部队武将列表 instead, replacing
    /// its contents and dropping entries with unknown animal types.
    /// </summary>
    private void On皇城争夺战_队伍详情(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList animalArray);

        部队武将列表.Clear();

        foreach (Dictionary<byte, object> item in animalArray)
        {
            var contract = new KingBattleAnimalContract();
            NetworkDataContract<KingBattleAnimalContract>.Deserialize(item, contract);
            var vm = new AttackMemberViewModel(contract.Star, contract.Power);
            var animal = AnimalObject.ItemList.FirstOrDefault(p => p.Id == contract.AnimalType);
            if (animal != null)
            {

                vm.Id = contract.Id;
                vm.ModelMeta = animal.PrefabModel;
                vm.ModelName = animal.PrefabModel.Name;
                vm.AnimalName = contract.Name;
                // Rows here get the same toggle as the picker rows, but no code in this class
                // reads their Selected flag.
                vm.SelectCommand = new DelegateCommand(() => { OnClickSelectCommand(vm); });
                部队武将列表.Add(vm);
            }
        }
        Debug.LogFormat("部队武将列表 is " + 部队武将列表.Count);
    }

    #endregion

    #region 部队首领战报

    /// <summary>
    /// 部队首领战报
    /// </summary>
    public ObservableList<KingBattleLogViewModel> 战报列表 { get; } =
        new ObservableList<KingBattleLogViewModel>();

    #endregion

    /// <summary>
    /// One battle report with a red side and a blue side, including totals and losses of animals
    /// and power. Id comes from the contract's BattleId and is used both to skip duplicate reports
    /// and to request the report view.
    /// </summary>
    public class KingBattleLogViewModel : BindableObject
    {
        private ObjectId _id;

        public ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        private bool _redWin;

        public bool RedWin
        {
            get => _redWin;
            set => SetProperty(ref _redWin, value);
        }

        private string _blueFactionName;

        public string BlueFactionName
        {
            get => _blueFactionName;
            set => SetProperty(ref _blueFactionName, value);
        }
        private string _redFactionName;

        public string RedFactionName
        {
            get => _redFactionName;
            set => SetProperty(ref _redFactionName, value);
        }

        private int _blueAllAnimalAmount;

        public int BlueAllAnimalAmount
        {
            get => _blueAllAnimalAmount;
            set => SetProperty(ref _blueAllAnimalAmount, value);
        }
        private int _redAllAnimalAmount;

        public int RedAllAnimalAmount
        {
            get => _redAllAnimalAmount;
            set => SetProperty(ref _redAllAnimalAmount, value);
        }
        private int _blueLoseAnimalAmount;

        public int BlueLoseAnimalAmount
        {
            get => _blueLoseAnimalAmount;
            set => SetProperty(ref _blueLoseAnimalAmount, value);
        }
        private int _redLoseAnimalAmount;

        public int RedLoseAnimalAmount
        {
            get => _redLoseAnimalAmount;
            set => SetProperty(ref _redLoseAnimalAmount, value);
        }
        private int _blueAllPower;

        public int BlueAllPower
        {
            get => _blueAllPower;
            set => SetProperty(ref _blueAllPower, value);
        }
        private int _blueLosePower;

        public int BlueLosePower
        {
            get => _blueLosePower;
            set => SetProperty(ref _blueLosePower, value);
        }
        private int _redAllPower;

        public int RedAllPower
        {
            get => _redAllPower;
            set => SetProperty(ref _redAllPower, value);
        }
        private int _redLosePower;

        public int RedLosePower
        {
            get => _redLosePower;
            set => SetProperty(ref _redLosePower, value);
        }

        /// <summary>
        /// The key of the newest-first sort applied after a report is added.
        /// </summary>
        private DateTime _createdAt;

        public DateTime CreatedAt
        {
            get => _createdAt;
            set => SetProperty(ref _createdAt, value);
        }

        public KingBattleLogViewModel(KingBattleLogContract contract)
        {
            Id = contract.BattleId;
            CreatedAt = contract.CreatedAt;
            RedWin = contract.RedWin;
            BlueAllPower = contract.BlueAllPower;
            RedAllPower = contract.RedAllPower;
            BlueFactionName = contract.BlueFactionName;
            RedFactionName = contract.RedFactionName;
            BlueLosePower = contract.BlueLosePower;
            RedLosePower = contract.RedLosePower;
            BlueLoseAnimalAmount = contract.BlueLoseAnimalAmount;
            RedLoseAnimalAmount = contract.RedLoseAnimalAmount;
            BlueAllAnimalAmount = contract.BlueAllAnimalAmount;
            RedAllAnimalAmount = contract.RedAllAnimalAmount;
            // The command is created once here and sends this report's Id when clicked.
            ClickCommand = new DelegateCommand(OnClick);
        }


        private void OnClick()
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.查看战报皇城争奇, Id);
        }
    }

    /// <summary>
    /// 防守列表-全量刷新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_防守列表_全量刷新(EventData response)
    {
        // Full refresh: key 1 holds a list of dictionaries. The list is cleared and rebuilt with
        // new row objects, so every row's TimeStr is blank until the next tick.
        GameUtils.TryReadDic(response.Parameters, 1, out IList items);
        Debug.LogFormat("On皇城争夺战_防守列表_全量刷新 {0}", items.Count);
        防守中列表.Clear();
        foreach (Dictionary<byte, object> item in items)
        {
            var contract = new KingBattleMarchContract();
            NetworkDataContract<KingBattleMarchContract>.Deserialize(item, contract);
            var march = new MarchItemViewModel(contract);
            防守中列表.Add(march);
        }
    }

    /// <summary>
    /// 防守列表-更新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_防守列表_更新(EventData response)
    {
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        // An update for an id that is not listed does nothing; only the add handler creates rows.
        var march = 防守中列表.FirstOrDefault(p => p.Id == contract.Id);
        march?.Setup(contract);
    }

    /// <summary>
    /// 防守列表-删除
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_防守列表_删除(EventData response)
    {
        // Deletes identify the row by the ObjectId in key 1; an unknown id is ignored.
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId modelId);
        var march = 防守中列表.FirstOrDefault(p => p.Id == modelId);
        if (march != null)
        {
            防守中列表.Remove(march);
        }
    }

    /// <summary>
    /// 防守列表-添加
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_防守列表_添加(EventData response)
    {
        // Add behaves as an upsert, so a repeated add updates the row instead of duplicating it.
        // The red dot is raised in both cases.
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var march = 防守中列表.FirstOrDefault(p => p.Id == contract.Id);
        if (march == null)
        {
            march = new MarchItemViewModel(contract);
            防守中列表.Add(march);
        }
        else
        {
            march.Setup(contract);
        }
        战场红点 = true;
    }

    /// <summary>
    /// 进攻 - 行军中 - 全量刷新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_行军中_全量刷新(EventData response)
    {
        // Same rebuild pattern as the defence list, applied to the marching list.
        GameUtils.TryReadDic(response.Parameters, 1, out IList items);
        行军中列表.Clear();
        foreach (Dictionary<byte, object> item in items)
        {
            var contract = new KingBattleMarchContract();
            NetworkDataContract<KingBattleMarchContract>.Deserialize(item, contract);
            var march = new MarchItemViewModel(contract);
            行军中列表.Add(march);
        }
    }

    /// <summary>
    /// 进攻 - 行军中 - 删除
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_行军中_删除(EventData response)
    {
        // Removes the marching row with the id in key 1; an unknown id is ignored.
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId modelId);
        var march = 行军中列表.FirstOrDefault(p => p.Id == modelId);
        if (march != null)
        {
            行军中列表.Remove(march);
        }
    }

    /// <summary>
    /// 进攻 - 行军中 - 更新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_行军中_更新(EventData response)
    {
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        var march = 行军中列表.FirstOrDefault(p => p.Id == contract.Id);
        // Refreshes an existing marching row in place, keeping its commands; an unknown id is
        // ignored.
        march?.Setup(contract);
    }

    /// <summary>
    /// 进攻 - 行军中 - 添加
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_行军中_添加(EventData response)
    {
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        // Upserts the marching row by Id and raises the battlefield dot either way.
        var march = 行军中列表.FirstOrDefault(p => p.Id == contract.Id);
        if (march == null)
        {
            march = new MarchItemViewModel(contract);
            行军中列表.Add(march);
        }
        else
        {
            march.Setup(contract);
        }
        战场红点 = true;
    }

    /// <summary>
    /// 进攻 - 等待中 - 全量刷新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_等待中_全量刷新(EventData response)
    {
        // Rebuilds the waiting list from key 1, replacing every row.
        GameUtils.TryReadDic(response.Parameters, 1, out IList items);
        Debug.LogFormat("On皇城争夺战_进攻_等待中_全量刷新 {0}", items.Count);
        等待中列表.Clear();
        foreach (Dictionary<byte, object> item in items)
        {
            var contract = new KingBattleMarchContract();
            NetworkDataContract<KingBattleMarchContract>.Deserialize(item, contract);
            var march = new MarchItemViewModel(contract);
            等待中列表.Add(march);
        }
    }

    /// <summary>
    /// 进攻 - 等待中 - 删除
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_等待中_删除(EventData response)
    {
        // Removes the waiting row with the id in key 1; an unknown id is ignored.
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId modelId);
        var march = 等待中列表.FirstOrDefault(p => p.Id == modelId);
        if (march != null)
        {
            等待中列表.Remove(march);
        }
    }

    /// <summary>
    /// 进攻 - 等待中 - 更新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_等待中_更新(EventData response)
    {
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        // Refreshes an existing waiting row in place; an unknown id is ignored.
        var march = 等待中列表.FirstOrDefault(p => p.Id == contract.Id);
        march?.Setup(contract);
    }

    /// <summary>
    /// 进攻 - 等待中 - 添加
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_等待中_添加(EventData response)
    {
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        // Upserts the waiting row by Id and raises the battlefield dot either way.
        var march = 等待中列表.FirstOrDefault(p => p.Id == contract.Id);
        if (march == null)
        {
            march = new MarchItemViewModel(contract);
            等待中列表.Add(march);
        }
        else
        {
            march.Setup(contract);
        }
        战场红点 = true;
    }

    /// <summary>
    /// 进攻 - 进攻中 - 全量刷新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_进攻中_全量刷新(EventData response)
    {
        // Rebuilds the attacking list from key 1, replacing every row.
        GameUtils.TryReadDic(response.Parameters, 1, out IList items);
        进攻中列表.Clear();
        foreach (Dictionary<byte, object> item in items)
        {
            var contract = new KingBattleMarchContract();
            NetworkDataContract<KingBattleMarchContract>.Deserialize(item, contract);
            var march = new MarchItemViewModel(contract);
            进攻中列表.Add(march);
        }
    }

    /// <summary>
    /// 进攻 - 进攻中 - 删除
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_进攻中_删除(EventData response)
    {
        // Removes the attacking row with the id in key 1; an unknown id is ignored.
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId modelId);
        var march = 进攻中列表.FirstOrDefault(p => p.Id == modelId);
        if (march != null)
        {
            进攻中列表.Remove(march);
        }
    }

    /// <summary>
    /// 进攻 - 进攻中 - 更新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_进攻中_更新(EventData response)
    {
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        // Refreshes an existing attacking row in place; an unknown id is ignored.
        var march = 进攻中列表.FirstOrDefault(p => p.Id == contract.Id);
        march?.Setup(contract);
    }

    /// <summary>
    /// 进攻 - 进攻中 - 添加
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_进攻_进攻中_添加(EventData response)
    {
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        // Upserts the attacking row by Id and raises the battlefield dot either way.
        var march = 进攻中列表.FirstOrDefault(p => p.Id == contract.Id);
        if (march == null)
        {
            march = new MarchItemViewModel(contract);
            进攻中列表.Add(march);
        }
        else
        {
            march.Setup(contract);
        }
        战场红点 = true;
    }

    /// <summary>
    /// 我的部队 - 全量刷新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_我的部队_全量刷新(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_我的部队_全量刷新");
        // Rebuilds the player's own troop list from key 1; this is the usual reply after the 我的
        // tab sends its request.
        GameUtils.TryReadDic(response.Parameters, 1, out IList items);
        我的部队.Clear();
        foreach (Dictionary<byte, object> item in items)
        {
            var contract = new KingBattleMarchContract();
            NetworkDataContract<KingBattleMarchContract>.Deserialize(item, contract);
            var march = new MarchItemViewModel(contract);
            我的部队.Add(march);
        }
    }

    /// <summary>
    /// 我的部队 - 删除
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_我的部队_删除(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_我的部队_删除");
        // Removes the own-troop row with the id in key 1; an unknown id is ignored.
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId modelId);
        var march = 我的部队.FirstOrDefault(p => p.Id == modelId);
        if (march != null)
        {
            我的部队.Remove(march);
        }
    }

    /// <summary>
    /// 我的部队 - 更新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_我的部队_更新(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_我的部队_更新");
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        // Refreshes an existing own-troop row in place; an unknown id is ignored.
        var march = 我的部队.FirstOrDefault(p => p.Id == contract.Id);
        march?.Setup(contract);
    }

    /// <summary>
    /// 我的部队 - 添加
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_我的部队_添加(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_我的部队_添加");
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        // Upserts the own-troop row by Id and raises the 我的部队 dot rather than the battlefield one.
        var march = 我的部队.FirstOrDefault(p => p.Id == contract.Id);
        if (march == null)
        {
            march = new MarchItemViewModel(contract);
            我的部队.Add(march);
        }
        else
        {
            march.Setup(contract);
        }
        我的部队红点 = true;
    }

    /// <summary>
    /// 帮派集结 - 全量刷新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_帮派集结_全量刷新(EventData response)
    {
        var contract = new KingBattleMarchContract();
        // Key 1 holds the rally's own march and key 2 its member marches. The rally fields come
        // from the key 1 contract; the members rebuild 集结目的地.
        GameUtils.TryReadDic(response.Parameters, 1, out Dictionary<byte, object> marchData);
        GameUtils.TryReadDic(response.Parameters, 2, out IList items);
        Debug.LogFormat("集结全量刷新 " + items.Count);
        NetworkDataContract<KingBattleMarchContract>.Deserialize(marchData, contract);
        集结已创建 = true;
        集结发起人 = contract.OwnerName;
        // Resets the local countdown to the server value. The description text is only refreshed
        // on the next tick by 更新集结时间.
        集结剩余时间 = contract.Second;
        集结状态 = contract.Status;

        集结目的地.Clear();
        foreach (Dictionary<byte, object> item in items)
        {
            var c = new KingBattleMarchContract();
            NetworkDataContract<KingBattleMarchContract>.Deserialize(item, c);
            var march = new MarchItemViewModel(c);
            集结目的地.Add(march);
        }
    }

    /// <summary>
    /// 帮派集结 - 取消集结
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_帮派集结_取消集结(EventData response)
    {
        Debug.LogFormat("集结取消了");
        // Only the flag and the member list are cleared. The leader, remaining time and status
        // stay as they were, and the tick keeps lowering the remaining time.
        集结已创建 = false;
        集结目的地.Clear();
    }

    /// <summary>
    /// 集结目的地 - 添加
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_集结目的地_添加(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_集结目的地_添加");
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        // Upserts into 集结目的地 by Id, without raising any red dot.
        var march = 集结目的地.FirstOrDefault(p => p.Id == contract.Id);
        if (march == null)
        {
            march = new MarchItemViewModel(contract);
            集结目的地.Add(march);
        }
        else
        {
            march.Setup(contract);
        }
    }

    /// <summary>
    /// 集结目的地 - 删除
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_集结目的地_删除(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_集结目的地_删除");
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId modelId);
        // Removes from 集结目的地 by the id in key 1; an unknown id is ignored.
        var march = 集结目的地.FirstOrDefault(p => p.Id == modelId);
        if (march != null)
        {
            集结目的地.Remove(march);
        }
    }

    /// <summary>
    /// 集结行军队列 - 添加
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_集结行军队列_添加(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_集结行军队列_添加");
        var contract = new KingBattleMarchContract();
        NetworkDataContract<KingBattleMarchContract>.Deserialize(response.Parameters, contract);
        // Rally queue events write to the same 集结目的地 list as the destination events, so an id sent
        // by both kinds of event ends up as a single row.
        var march = 集结目的地.FirstOrDefault(p => p.Id == contract.Id);
        if (march == null)
        {
            march = new MarchItemViewModel(contract);
            集结目的地.Add(march);
        }
        else
        {
            march.Setup(contract);
        }
    }

    /// <summary>
    /// 集结行军队列 - 删除
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_集结行军队列_删除(EventData response)
    {
        Debug.LogFormat("On皇城争夺战_集结行军队列_删除");
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId modelId);
        // Removes from 集结目的地 as well, so a queue delete also removes a destination row with the
        // same id.
        var march = 集结目的地.FirstOrDefault(p => p.Id == modelId);
        if (march != null)
        {
            集结目的地.Remove(march);
        }
    }

    private void On皇城争夺战_战报列表(EventData response)
    {
        // Full rebuild from key 1, keeping the order received; only the add handler sorts.
        GameUtils.TryReadDic(response.Parameters, 1, out IList items);
        战报列表.Clear();
        foreach (Dictionary<byte, object> item in items)
        {
            var contract = new KingBattleLogContract();
            NetworkDataContract<KingBattleLogContract>.Deserialize(item, contract);
            var vm = new KingBattleLogViewModel(contract);
            战报列表.Add(vm);
        }
    }

    private void On皇城争夺战_添加战报(EventData response)
    {
        var contract = new KingBattleLogContract();
        NetworkDataContract<KingBattleLogContract>.Deserialize(response.Parameters, contract);
        Debug.LogFormat("On皇城争夺战_添加战报");
        // Duplicates are detected by BattleId, and an existing report is left unchanged rather
        // than updated.
        var report = 战报列表.FirstOrDefault(p => p.Id == contract.BattleId);
        if (report == null)
        {
            report = new KingBattleLogViewModel(contract);
            战报列表.Add(report);
        }
        战报红点 = true;

        // Comparing y with x sorts by CreatedAt descending, so the newest report comes first; the
        // sort runs after every add, even a duplicate one.
        战报列表.Sort((x, y) => y.CreatedAt.CompareTo(x.CreatedAt));
    }

    /// <summary>
    /// 长安 - 刷新
    /// </summary>
    /// <param name="response"></param>
    private void On皇城争夺战_刷新长安(EventData response)
    {
        // Keys 1 to 3 hold a faction id, a faction name and a list of ranking entries.
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId factionId);
        GameUtils.TryReadDic(response.Parameters, 2, out string factionName);
        GameUtils.TryReadDic(response.Parameters, 3, out IList items);
        帮派排行.Clear();
        FactionName = factionName;
        ShowFactionName = false;
        if (!string.IsNullOrEmpty(FactionName))
        {
            ShowFactionName = true;
        }
        Debug.LogFormat("ShowFactionName is " + ShowFactionName);
        foreach (Dictionary<byte, object> item in items)
        {
            var contract = new KingRankItemContract();
            NetworkDataContract<KingRankItemContract>.Deserialize(item, contract);
            // The constructor formats the time before the initializer sets FactionName and Active,
            // so the initial text does not depend on Active.
            帮派排行.Add(new RankItemViewModel(contract.Second) { FactionName = contract.FactionName, Active = contract.Active});
        }
        // Descending by Second, so a row with 300 seconds is listed before one with 120. Later
        // ticks change the seconds but do not re-sort the rows.
        帮派排行.Sort((x, y) => y.Second.CompareTo(x.Second));
    }

    #region 订阅生命周期

    private void OnEnable()
    {
        // Each subscription here is paired with a removal in OnDisable using the same handler, so
        // a new event needs both lines. Events sent while the component is disabled are missed,
        // and lists stay stale until the next full refresh.
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_可用武将列表, On皇城争夺战_可用武将列表);
        NetworkFactory.AddSubEventListener(SubEventCode.皇城争夺战_队伍详情, On皇城争夺战_队伍详情);
        NetworkFactory.AddSubEventListener(SubEventCode.防守列表_添加, On皇城争夺战_防守列表_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.防守列表_删除, On皇城争夺战_防守列表_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.防守列表_更新, On皇城争夺战_防守列表_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.防守列表_全量刷新, On皇城争夺战_防守列表_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_行军中_全量刷新, On皇城争夺战_进攻_行军中_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_行军中_删除, On皇城争夺战_进攻_行军中_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_行军中_更新, On皇城争夺战_进攻_行军中_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_行军中_添加, On皇城争夺战_进攻_行军中_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_等待中_全量刷新, On皇城争夺战_进攻_等待中_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_等待中_删除, On皇城争夺战_进攻_等待中_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_等待中_更新, On皇城争夺战_进攻_等待中_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_等待中_添加, On皇城争夺战_进攻_等待中_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_进攻中_全量刷新, On皇城争夺战_进攻_进攻中_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_进攻中_删除, On皇城争夺战_进攻_进攻中_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_进攻中_更新, On皇城争夺战_进攻_进攻中_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.进攻_进攻中_添加, On皇城争夺战_进攻_进攻中_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.我的部队_全量刷新, On皇城争夺战_我的部队_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.我的部队_删除, On皇城争夺战_我的部队_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.我的部队_更新, On皇城争夺战_我的部队_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.我的部队_添加, On皇城争夺战_我的部队_添加);
        // The rally detail refresh event is handled by the rally full-refresh method; destination
        // and queue events below all feed 集结目的地.
        NetworkFactory.AddSubEventListener(SubEventCode.帮派集结详情_刷新, On皇城争夺战_帮派集结_全量刷新);
        NetworkFactory.AddSubEventListener(SubEventCode.帮派集结详情_取消集结, On皇城争夺战_帮派集结_取消集结);
        NetworkFactory.AddSubEventListener(SubEventCode.集结行军目的地_添加, On皇城争夺战_集结目的地_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.集结行军目的地_删除, On皇城争夺战_集结目的地_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.集结行军队列_添加, On皇城争夺战_集结行军队列_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.集结行军队列_删除, On皇城争夺战_集结行军队列_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.战报列表, On皇城争夺战_战报列表);
        NetworkFactory.AddSubEventListener(SubEventCode.添加战报, On皇城争夺战_添加战报);
        NetworkFactory.AddSubEventListener(SubEventCode.刷新长安, On皇城争夺战_刷新长安);
    }

    private void OnDisable()
    {
        // Mirrors OnEnable one for one; a handler left out here would keep receiving events after
        // the view is disabled.
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_可用武将列表, On皇城争夺战_可用武将列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺战_队伍详情, On皇城争夺战_队伍详情);
        NetworkFactory.RemoveSubEventListener(SubEventCode.防守列表_添加, On皇城争夺战_防守列表_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.防守列表_删除, On皇城争夺战_防守列表_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.防守列表_更新, On皇城争夺战_防守列表_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.防守列表_全量刷新, On皇城争夺战_防守列表_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_行军中_全量刷新, On皇城争夺战_进攻_行军中_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_行军中_删除, On皇城争夺战_进攻_行军中_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_行军中_更新, On皇城争夺战_进攻_行军中_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_行军中_添加, On皇城争夺战_进攻_行军中_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_等待中_全量刷新, On皇城争夺战_进攻_等待中_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_等待中_删除, On皇城争夺战_进攻_等待中_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_等待中_更新, On皇城争夺战_进攻_等待中_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_等待中_添加, On皇城争夺战_进攻_等待中_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_进攻中_全量刷新, On皇城争夺战_进攻_进攻中_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_进攻中_删除, On皇城争夺战_进攻_进攻中_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_进攻中_更新, On皇城争夺战_进攻_进攻中_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.进攻_进攻中_添加, On皇城争夺战_进攻_进攻中_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.我的部队_全量刷新, On皇城争夺战_我的部队_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.我的部队_删除, On皇城争夺战_我的部队_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.我的部队_更新, On皇城争夺战_我的部队_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.我的部队_添加, On皇城争夺战_我的部队_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.帮派集结详情_刷新, On皇城争夺战_帮派集结_全量刷新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.帮派集结详情_取消集结, On皇城争夺战_帮派集结_取消集结);
        NetworkFactory.RemoveSubEventListener(SubEventCode.集结行军目的地_添加, On皇城争夺战_集结目的地_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.集结行军目的地_删除, On皇城争夺战_集结目的地_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.集结行军队列_添加, On皇城争夺战_集结行军队列_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.集结行军队列_删除, On皇城争夺战_集结行军队列_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.战报列表, On皇城争夺战_战报列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.添加战报, On皇城争夺战_添加战报);
        NetworkFactory.RemoveSubEventListener(SubEventCode.刷新长安, On皇城争夺战_刷新长安);
    }

    #endregion

}
