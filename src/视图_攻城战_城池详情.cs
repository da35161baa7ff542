/*
 * Keeps a city detail screen for the siege mode in sync with the game server: it sends requests
 * for the selected tab and fills bindable lists and properties from the sub-event replies. Show
 * looks up the city in the metadata table and keeps it in _meta. ClickPageTab then requests data
 * for the active tab; OnShowStart and SetupCity both call it. The reply handlers rebuild or patch
 * AttackList, MyList and LogList, and update the city fields. A one-second coroutine, started in
 * OnStart, counts down every member's travel time and the city's timer, and rewrites their display
 * text.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton view model for the screen; other code reaches it through Instance, as Show does.
/// </summary>
public class 视图_攻城战_城池详情 : BaseViewModel<视图_攻城战_城池详情>
{
    /// <summary>
    /// Units listed for the shown city. This list is rebuilt, appended to, patched by position and
    /// pruned by the 进攻列表 handlers, and it is ticked without the city name in the text.
    /// </summary>
    public ObservableList<AttackMemberViewModel> AttackList { get; } = new ObservableList<AttackMemberViewModel>();
    /// <summary>
    /// The player's own units, rebuilt whole by On攻城战_我的武将 and patched one at a time by
    /// On攻城战_我的武将_更新. It is ticked with the city name in the text.
    /// </summary>
    public ObservableList<AttackMemberViewModel> MyList { get; } = new ObservableList<AttackMemberViewModel>();
    /// <summary>
    /// Battle report rows, rebuilt on every 城池战报 reply.
    /// </summary>
    public ObservableList<CityBattleLogViewModel> LogList { get; } = new ObservableList<CityBattleLogViewModel>();

    /// <summary>
    /// ClickPageTab parses member names from strings, so renaming a member breaks any binding that
    /// passes the old name; Enum.TryParse also accepts numeric text, so "2" selects 战报.
    /// </summary>
    public enum CityDetailPageTab : byte
    {
        城池概况,
        我的武将,
        战报,
        进攻条件
    }

    /// <summary>
    /// One row in the battle report tab; clicking it asks the server for that battle by BattleId.
    /// </summary>
    public class CityBattleLogViewModel : BindableObject
    {

        /// <summary>
        /// Plain field without change notification, set only once when the row is built.
        /// </summary>
        public MongoDB.Bson.ObjectId BattleId;
        private string _content;
        private ICommand _clickCommand;

        public string Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value, "Content"); }
        }
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value, "ClickCommand"); }
        }
    }

    /// <summary>
    /// Bindable row used by both unit lists. Handlers build a new instance for each server record;
    /// then they set Status and RemainSecond, and call UpdateCountDown to fill TravelInfo.
    /// </summary>
    public class AttackMemberViewModel : BindableObject
    {

        /// <summary>
        /// Plain fields with no change notification, filled from the metadata tables by the 我的武将
        /// handlers. Bindings never see changes to them.
        /// </summary>
        public CityObject CityMeta;
        public ModelObject ModelMeta;
        /// <summary>
        /// Seconds left on the current march or withdrawal. UpdateCountDown takes one off this
        /// value on each call, and the value stops at zero.
        /// </summary>
        public short RemainSecond;

        private ObjectId _id;
        private ICommand _clickCommand;
        private string _animalName;
        private string _ownerName;
        private string _cityName;
        private string _travelInfo;
        private string _factionName;
        private CityAnimalStatus _status;
        private string _modelName;
        private int _level;
        private int _star;
        private int _power;
        private ICommand _attackCommand;
        private ICommand _cancelCommand;
        private ICommand _viewCommand;
        private ICommand _speedUpCommand;

        /// <summary>
        /// The byte star is widened to the int Star property, so a value of 5 binds as 5.
        /// </summary>
        public AttackMemberViewModel(byte star, int power)
        {
            Star = star;
            Power = power;
        }

        public ObjectId Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, "Id"); }
        }
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value, "ClickCommand"); }
        }
        public string AnimalName
        {
            get { return _animalName; }
            set { SetProperty(ref _animalName, value, "AnimalName"); }
        }
        public string OwnerName
        {
            get { return _ownerName; }
            set { SetProperty(ref _ownerName, value, "OwnerName"); }
        }
        public string CityName
        {
            get { return _cityName; }
            set { SetProperty(ref _cityName, value, "CityName"); }
        }
        public string TravelInfo
        {
            get { return _travelInfo; }
            set { SetProperty(ref _travelInfo, value, "TravelInfo"); }
        }
        public string FactionName
        {
            get { return _factionName; }
            set { SetProperty(ref _factionName, value, "FactionName"); }
        }
        public CityAnimalStatus Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value, "Status"); }
        }
        public string ModelName
        {
            get { return _modelName; }
            set { SetProperty(ref _modelName, value, "ModelName"); }
        }
        public int Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value, "Level"); }
        }
        public int Star
        {
            get { return _star; }
            set { SetProperty(ref _star, value, "Star"); }
        }
        public int Power
        {
            get { return _power; }
            set { SetProperty(ref _power, value, "Power"); }
        }
        public ICommand AttackCommand
        {
            get { return _attackCommand; }
            set { SetProperty(ref _attackCommand, value, "AttackCommand"); }
        }
        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
            set { SetProperty(ref _cancelCommand, value, "CancelCommand"); }
        }
        public ICommand ViewCommand
        {
            get { return _viewCommand; }
            set { SetProperty(ref _viewCommand, value, "ViewCommand"); }
        }
        public ICommand SpeedUpCommand
        {
            get { return _speedUpCommand; }
            set { SetProperty(ref _speedUpCommand, value, "SpeedUpCommand"); }
        }

        /// <summary>
        /// Called once per second by TimeCountDown and once right after each server update, with
        /// showCityName true for MyList and false for AttackList. Every call for a moving unit uses
        /// up a second, so the first text shown is already one second below the server value.
        /// </summary>
        public void UpdateCountDown(bool showCityName)
        {
            // Stationary states show the status name itself, with the city name added only when
            // resident in a city and showCityName is set; RemainSecond is not touched.
            if (Status == CityAnimalStatus.城内 || Status == CityAnimalStatus.驻留城池)
            {
                if (Status == CityAnimalStatus.城内)
                {
                    TravelInfo = Status.ToString();
                }
                else if (Status == CityAnimalStatus.驻留城池)
                {
                    if (showCityName)
                    {
                        TravelInfo = $"{Status.ToString()}{CityName}";
                    }
                    else
                    {
                        TravelInfo = $"{Status.ToString()}";
                    }
                }
            }
            else
            {
                // When the timer has run out, the last text stays on screen until the server sends
                // a new status.
                if (RemainSecond <= 0) return;

                if (RemainSecond > 0)
                {
                    // The value is decremented before it is formatted. From 3601 the text shows
                    // 01:00:00; from 3600 it shows 59:59.
                    RemainSecond--;
                    TimeSpan mytime = TimeSpan.FromSeconds(RemainSecond);
                    // For states other than 出征 and 撤兵, the timer still counts down but TravelInfo
                    // keeps its old text.
                    if (Status == CityAnimalStatus.出征)
                    {
                        // From one hour up the text is hh:mm:ss; below 3600 seconds mm:ss is used.
                        if (RemainSecond >= 60 * 60)
                        {
                            if (showCityName)
                            {
                                TravelInfo = $"{mytime.ToString("hh\\:mm\\:ss")}抵达\n{CityName}";
                            }
                            else
                            {
                                TravelInfo = $"{mytime.ToString("hh\\:mm\\:ss")}抵达";
                            }
                        }
                        else
                        {
                            if (showCityName)
                            {
                                TravelInfo = $"{mytime.ToString("mm\\:ss")}抵达\n{CityName}";
                            }
                            else
                            {
                                TravelInfo = $"{mytime.ToString("mm\\:ss")}抵达";
                            }
                        }
                    }
                    else if (Status == CityAnimalStatus.撤兵)
                    {
                        // Same one-hour threshold as the march branch. A short holds at most 32767
                        // seconds, about nine hours, so the hh field never wraps past a day.
                        if (RemainSecond >= 60 * 60)
                        {
                            if (showCityName)
                            {
                                TravelInfo = $"{mytime.ToString("hh\\:mm\\:ss")}从{CityName}返回";
                            }
                            else
                            {
                                TravelInfo = $"{mytime.ToString("hh\\:mm\\:ss")}后返回";
                            }
                        }
                        else
                        {
                            if (showCityName)
                            {
                                TravelInfo = $"{mytime.ToString("mm\\:ss")}从{CityName}返回";
                            }
                            else
                            {
                                TravelInfo = $"{mytime.ToString("mm\\:ss")}后返回";
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handlers are registered while the component is enabled and removed in OnDisable, so replies
    /// that arrive while it is disabled are not applied.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener((SubEventCode)AttackSubEventCode.我的武将, On攻城战_我的武将);
        NetworkFactory.AddSubEventListener((SubEventCode)AttackSubEventCode.我的武将_更新, On攻城战_我的武将_更新);
        NetworkFactory.AddSubEventListener((SubEventCode)AttackSubEventCode.进攻列表, On攻城战_进攻列表);
        NetworkFactory.AddSubEventListener((SubEventCode)AttackSubEventCode.进攻列表_删除, On攻城战_进攻列表_删除);
        NetworkFactory.AddSubEventListener((SubEventCode)AttackSubEventCode.进攻列表_更新, On攻城战_进攻列表_更新);
        NetworkFactory.AddSubEventListener((SubEventCode)AttackSubEventCode.进攻列表_添加, On攻城战_进攻列表_添加);
        NetworkFactory.AddSubEventListener((SubEventCode)AttackSubEventCode.城池详情, On攻城战_城池详情);
        NetworkFactory.AddSubEventListener((SubEventCode)AttackSubEventCode.城池战报, On攻城战_城池战报);
    }

    private void On皇城争夺战_添加战报(EventData response)
    {
    }

    /// <summary>
    /// Each removal here pairs with a registration in OnEnable. The extra 皇城争夺_战报添加 entry passes
    /// On皇城争夺战_添加战报.
    /// </summary>
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener((SubEventCode)AttackSubEventCode.我的武将, On攻城战_我的武将);
        NetworkFactory.RemoveSubEventListener((SubEventCode)AttackSubEventCode.我的武将_更新, On攻城战_我的武将_更新);
        NetworkFactory.RemoveSubEventListener((SubEventCode)AttackSubEventCode.进攻列表, On攻城战_进攻列表);
        NetworkFactory.RemoveSubEventListener((SubEventCode)AttackSubEventCode.进攻列表_删除, On攻城战_进攻列表_删除);
        NetworkFactory.RemoveSubEventListener((SubEventCode)AttackSubEventCode.进攻列表_更新, On攻城战_进攻列表_更新);
        NetworkFactory.RemoveSubEventListener((SubEventCode)AttackSubEventCode.进攻列表_添加, On攻城战_进攻列表_添加);
        NetworkFactory.RemoveSubEventListener((SubEventCode)AttackSubEventCode.城池详情, On攻城战_城池详情);
        NetworkFactory.RemoveSubEventListener((SubEventCode)AttackSubEventCode.城池战报, On攻城战_城池战报);
        NetworkFactory.RemoveSubEventListener(SubEventCode.皇城争夺_战报添加, On皇城争夺战_添加战报);
    }

    /// <summary>
    /// Sends the battle id of the clicked report row to the server.
    /// </summary>
    private void OnClickBattleLog(CityBattleLogViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.皇城争夺_战报, vm.BattleId);
    }

    /// <summary>
    /// Reads parameters 1 through 9 of the reply by key and copies the city state into the bound
    /// properties. It then refreshes the display strings right away instead of waiting for the next
    /// tick.
    /// </summary>
    private void On攻城战_城池详情(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out short cityId);
        GameUtils.TryReadDic(response.Parameters, 2, out CityStatus cityStatus);
        GameUtils.TryReadDic(response.Parameters, 3, out short citySecond);
        GameUtils.TryReadDic(response.Parameters, 4, out string cityAward);
        GameUtils.TryReadDic(response.Parameters, 5, out string blueFaction);
        GameUtils.TryReadDic(response.Parameters, 6, out short blueFactionCount);
        GameUtils.TryReadDic(response.Parameters, 7, out string redFaction);
        GameUtils.TryReadDic(response.Parameters, 8, out short redFactionCount);
        GameUtils.TryReadDic(response.Parameters, 9, out string redFactionUserName);

        // Drops replies for any city other than the one currently shown, for example a late reply
        // after Show switched to another city, and drops all replies before any city is set up.
        if (_meta == null || _meta.Id != cityId) return;

        Debug.LogFormat("城池详情,{0},{1} ", cityId, citySecond);
        CityStatus = cityStatus;
        CitySecond = citySecond;
        CityAward = cityAward;
        BlueFactionName = blueFaction;
        BlueFactionCount = blueFactionCount;
        RedFactionName = redFaction;
        RedFactionCount = redFactionCount;

        // This call also takes a second off CitySecond, so a server value of 120 first shows as
        // 01:59.
        UpdateCityCountDown();
    }

    private string _cityName;
    public string CityName
    {
        get { return _cityName; }
        set { SetProperty(ref _cityName, value, "CityName"); }
    }
    private string _awardContent;
    public string AwardContent
    {
        get { return _awardContent; }
        set { SetProperty(ref _awardContent, value, "AwardContent"); }
    }
    private CityStatus _cityStatus;
    public CityStatus CityStatus
    {
        get { return _cityStatus; }
        set { SetProperty(ref _cityStatus, value, "CityStatus"); }
    }
    private string _cityStatusString;
    public string CityStatusString
    {
        get { return _cityStatusString; }
        set { SetProperty(ref _cityStatusString, value, "CityStatusString"); }
    }
    private short _citySecond;
    public short CitySecond
    {
        get { return _citySecond; }
        set { SetProperty(ref _citySecond, value, "CitySecond"); }
    }
    private string _cityAward;
    public string CityAward
    {
        get { return _cityAward; }
        set { SetProperty(ref _cityAward, value, "CityAward"); }
    }

    private string _blueFactionName;
    public string BlueFactionName
    {
        get { return _blueFactionName; }
        set { SetProperty(ref _blueFactionName, value, "BlueFactionName"); }
    }
    private string _redFactionName;
    public string RedFactionName
    {
        get { return _redFactionName; }
        set { SetProperty(ref _redFactionName, value, "RedFactionName"); }
    }
    private string _redFactionString;
    public string RedFactionString
    {
        get { return _redFactionString; }
        set { SetProperty(ref _redFactionString, value, "RedFactionString"); }
    }
    private string _blueFactionString;
    public string BlueFactionString
    {
        get { return _blueFactionString; }
        set { SetProperty(ref _blueFactionString, value, "BlueFactionString"); }
    }
    private short _redFactionCount;
    public short RedFactionCount
    {
        get { return _redFactionCount; }
        set { SetProperty(ref _redFactionCount, value, "RedFactionCount"); }
    }
    private short _blueFactionCount;
    public short BlueFactionCount
    {
        get { return _blueFactionCount; }
        set { SetProperty(ref _blueFactionCount, value, "BlueFactionCount"); }
    }

    private CityDetailPageTab _pageTab;
    public CityDetailPageTab PageTab
    {
        get { return _pageTab; }
        set { SetProperty(ref _pageTab, value, "PageTab"); }
    }
    private ICommand _viewCommand;
    public ICommand ViewCommand
    {
        get { return _viewCommand; }
        set { SetProperty(ref _viewCommand, value, "ViewCommand"); }
    }

    /// <summary>
    /// City selected by SetupCity. It stays null when the id is not in the metadata table, and most
    /// requests and reply checks key off its Id.
    /// </summary>
    private CityObject _meta;

    /// <summary>
    /// Shared by the city-detail reply and the one-second tick, and decrements before formatting,
    /// as the unit timers do. States other than 正常 and 交战 leave the last status and faction strings
    /// in place.
    /// </summary>
    private void UpdateCityCountDown()
    {
        // The timer stops at zero and never goes negative, so an expired countdown shows 00:00.
        if (CitySecond > 0)
        {
            CitySecond--;
        }

        if (CityStatus == CityStatus.正常)
        {
            RedFactionString = "无";
            BlueFactionString = "无";

            // From one hour up the hours are shown too, e.g. 3700 seconds shows 01:01:40.
            TimeSpan mytime = TimeSpan.FromSeconds(CitySecond);
            CityStatusString = "开战倒计时:" + mytime.ToString(CitySecond >= 3600 ? "hh\\:mm\\:ss" : "mm\\:ss");
        }
        else if (CityStatus == CityStatus.交战)
        {
            // During battle the stored faction names and head counts from the last city-detail
            // reply are combined into the display strings, for example 攻击方12人.
            RedFactionString = $"{RedFactionName}(攻击方{RedFactionCount}人)";
            BlueFactionString = $"{BlueFactionName}(防守方{BlueFactionCount}人)";
            CityStatusString = "战斗中";
        }
    }

    /// <summary>
    /// Self-restarting timer that waits one second, ticks every unit in both lists and the city
    /// timer, then starts a fresh copy of itself. It keeps running until the component's coroutines
    /// are stopped.
    /// </summary>
    private IEnumerator TimeCountDown()
    {
        yield return new WaitForSeconds(1f);

        // ToArray copies the current entries, so the loop walks a fixed snapshot even if the list
        // changes.
        foreach (var vm in MyList.ToArray())
        {
            vm.UpdateCountDown(true);
        }
        foreach (var vm in AttackList.ToArray())
        {
            vm.UpdateCountDown(false);
        }

        UpdateCityCountDown();

        // Because OnStart starts the first run and each run starts the next, OnStart running more
        // than once would leave parallel chains ticking faster than once a second.
        StartCoroutine(TimeCountDown());
    }

    /// <summary>
    /// Entry point for other screens: pass a city id from the CityObject metadata table.
    /// </summary>
    public static void Show(short cityId)
    {
        Instance.SetupCity(cityId);
    }

    /// <summary>
    /// An unknown id leaves _meta null and returns early. The fields from the previous city stay in
    /// place, and later tab requests log an error or send nothing useful.
    /// </summary>
    private void SetupCity(short cityId)
    {
        _meta = MetaTable<CityObject>.ItemList.FirstOrDefault(p => p.Id == cityId);
        if (_meta == null) return;

        CityName = _meta.Name;
        AwardContent = _meta.AwardContent;
        // If the screen is already visible, switching city only needs a data refresh. Otherwise
        // loading the node shows the screen, and OnShowStart then requests the first tab.
        if (View.IsVisible)
        {
            ClickPageTab(CityDetailPageTab.城池概况.ToString());
        }
        else
        {
            GraphNodeLoader.LoadNode("攻城战", "城池详情");
        }
    }




    /// <summary>
    /// ViewCommand is created here, so bindings made before OnStart see a null command.
    /// </summary>
    protected override void OnStart()
    {
        StartCoroutine(TimeCountDown());

        ViewCommand = new DelegateCommand(OnClickView);
    }

    /// <summary>
    /// Asks the server to move the observation point to the shown city. It does nothing when no
    /// city is set.
    /// </summary>
    private void OnClickView()
    {
        if (_meta == null) return;

        NetworkFactory.SendOperationEvent((OperationEventCode)AreaEventCode.切换至指定观察地点, _meta.Id);
    }

    /// <summary>
    /// Asks the server to withdraw the unit given by the row's Id.
    /// </summary>
    private void OnClickCancel(AttackMemberViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_撤回军队, vm.Id);
    }
    /// <summary>
    /// Sends the shown city's id and the unit's id, so it needs a city to be set up first.
    /// </summary>
    private void OnClickAttack(AttackMemberViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_派遣军队, _meta.Id, vm.Id);
    }
    /// <summary>
    /// Asks the server to speed up the unit's current movement.
    /// </summary>
    private void OnClickSpeedUp(AttackMemberViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_加速, vm.Id);
    }
    
    /// <summary>
    /// Showing the screen always opens on the overview tab and requests fresh overview data.
    /// </summary>
    protected override void OnShowStart()
    {
        ClickPageTab(CityDetailPageTab.城池概况.ToString());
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

    /// <summary>
    /// Bound from the UI with a tab name. Text that does not match falls back to 城池概况, and the
    /// overview request follows.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        if (Enum.TryParse(tabName, out CityDetailPageTab tab))
        {
            PageTab = tab;
        }
        else
        {
            PageTab = CityDetailPageTab.城池概况;
        }

        // Each tab fetches its own data on every switch: the overview needs both the attack list
        // and the city detail, while 进攻条件 sends no request.
        if (PageTab == CityDetailPageTab.城池概况)
        {
            if (_meta == null)
            {
                Debug.LogErrorFormat("城池meta为空");
                return;
            }
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_进攻列表, _meta.Id);
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_城池详情, _meta.Id);
        }
        else if (PageTab == CityDetailPageTab.我的武将)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_我的武将);
        }
        else if (PageTab == CityDetailPageTab.战报)
        {
            // Unlike the overview branch, this branch reads _meta.Id with no null check first.
            NetworkFactory.SendOperationEvent(OperationEventCode.攻城战_城池战报, _meta.Id);
        }
    }

    private void OnClickCityDetail()
    {
    }

    /// <summary>
    /// Rebuilds MyList from parameter 1. Each element is a dictionary keyed 1 to 8: id, model id,
    /// name, status, city id, seconds left, star, power.
    /// </summary>
    private void On攻城战_我的武将(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        // Clear runs before notifications are turned off, so bindings first see the list emptied.
        // After that the adds are batched into one notification at the end.
        MyList.Clear();
        MyList.IsNotifying = false;
        // The foreach casts each element to Dictionary<byte, object>, so any element of another
        // type throws InvalidCastException.
        foreach (Dictionary<byte, object> dic in list)
        {
            GameUtils.TryReadDic(dic, 1, out ObjectId objectId);
            GameUtils.TryReadDic(dic, 2, out short modelId);
            GameUtils.TryReadDic(dic, 3, out string animalName);
            GameUtils.TryReadDic(dic, 4, out CityAnimalStatus cityAnimalStatus);
            GameUtils.TryReadDic(dic, 5, out short cityId);
            GameUtils.TryReadDic(dic, 6, out short remainSecond);
            GameUtils.TryReadDic(dic, 7, out byte star);
            GameUtils.TryReadDic(dic, 8, out int power);

            // A city id missing from the table leaves CityMeta and CityName null, and a 驻留城池 or
            // marching row then prints no city name.
            var cityMeta = MetaTable<CityObject>.ItemList.FirstOrDefault(p => p.Id == cityId);
            var modelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == modelId);
            // Units whose model id is not in the ModelObject table are skipped entirely, so MyList
            // can be shorter than the server list.
            if (modelMeta != null)
            {
                GameLog.Info("我的武将 {0},{1}", animalName, modelMeta.Name);
                var vm = new AttackMemberViewModel(star, power);
                vm.Id = objectId;
                vm.AnimalName = animalName;
                vm.Status = cityAnimalStatus;
                if (cityMeta != null)
                {
                    vm.CityMeta = cityMeta;
                    vm.CityName = cityMeta.Name;
                }
                vm.ModelName = modelMeta.Name;
                vm.ModelMeta = modelMeta;
                vm.RemainSecond = remainSecond;
                // Each command captures its own row, so a click acts on that unit's Id and needs
                // no lookup.
                vm.AttackCommand = new DelegateCommand(() =>
                {
                    OnClickAttack(vm);
                });
                vm.CancelCommand = new DelegateCommand(() =>
                {
                    OnClickCancel(vm);
                });
                vm.ViewCommand = new DelegateCommand(OnClickView);
                vm.SpeedUpCommand = new DelegateCommand(() =>
                {
                    OnClickSpeedUp(vm);
                });

                // The first tick runs before the row is added, so the text is already set when the
                // batched notification reaches the UI.
                vm.UpdateCountDown(true);

                MyList.Add(vm);
            }
        }
        // Turns notifications back on and raises a single Add event covering the whole list, in
        // place of one event per row.
        MyList.IsNotifying = true;
        MyList.NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, MyList));
    }

    /// <summary>
    /// Patches one unit of MyList in place; ids not in the list are ignored.
    /// </summary>
    private void On攻城战_我的武将_更新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId animalId);
        GameUtils.TryReadDic(response.Parameters, 2, out CityAnimalStatus cityAnimalStatus);

        var member = MyList.FirstOrDefault(p => p.Id == animalId);
        if (member == null) return;

        member.Status = cityAnimalStatus;
        // On return to 城内 the city and timer parameters are not read, and TravelInfo keeps its old
        // text until the next one-second tick writes the status name.
        if (cityAnimalStatus == CityAnimalStatus.城内) return;

        GameUtils.TryReadDic(response.Parameters, 3, out short cityId);
        GameUtils.TryReadDic(response.Parameters, 4, out short remainSecond);

        var cityMeta = MetaTable<CityObject>.ItemList.FirstOrDefault(p => p.Id == cityId);
        if (cityMeta != null)
        {
            member.CityMeta = cityMeta;
            member.CityName = cityMeta.Name;
        }
        member.RemainSecond = remainSecond;
        member.UpdateCountDown(true);
    }

    /// <summary>
    /// Full rebuild of AttackList. The parameter layout differs from the 我的武将 reply: key 3 is
    /// status, 4 seconds, 5 name, 6 faction, 7 owner, 8 star, 9 power.
    /// </summary>
    private void On攻城战_进攻列表(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);

        Debug.LogFormat("On攻城战_进攻列表 " + list.Count);
        AttackList.Clear();
        AttackList.IsNotifying = false;
        foreach (Dictionary<byte, object> dic in list)
        {
            GameUtils.TryReadDic(dic, 1, out ObjectId id);
            GameUtils.TryReadDic(dic, 2, out short modelId);
            GameUtils.TryReadDic(dic, 3, out CityAnimalStatus cityAnimalStatus);
            GameUtils.TryReadDic(dic, 4, out short remainSecond);
            GameUtils.TryReadDic(dic, 5, out string animalName);
            GameUtils.TryReadDic(dic, 6, out string faction);
            GameUtils.TryReadDic(dic, 7, out string ownerName);
            GameUtils.TryReadDic(dic, 8, out byte star);
            GameUtils.TryReadDic(dic, 9, out int power);

            var modelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == modelId);
            if (modelMeta != null)
            {
                // Level is always set to 80 for attack-list rows, whatever the server sent.
                var vm = new AttackMemberViewModel(star, power)
                {
                    ModelName = modelMeta.Name,
                    AnimalName = animalName,
                    OwnerName = ownerName,
                    FactionName = faction,
                    Level = 80,
                    Id = id,
                };
                vm.Status = cityAnimalStatus;
                vm.RemainSecond = remainSecond;
                AttackList.Add(vm);

                vm.UpdateCountDown(false);
            }
        }
        AttackList.IsNotifying = true;
        AttackList.NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, AttackList));
    }

    /// <summary>
    /// Adds one unit from top-level parameters 1 to 10. Key 2 is read as a position, but the row is
    /// always appended at the end.
    /// </summary>
    private void On攻城战_进攻列表_添加(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        GameUtils.TryReadDic(response.Parameters, 2, out short position);
        GameUtils.TryReadDic(response.Parameters, 3, out short modelId);
        GameUtils.TryReadDic(response.Parameters, 4, out CityAnimalStatus cityAnimalStatus);
        GameUtils.TryReadDic(response.Parameters, 5, out short remainSecond);
        GameUtils.TryReadDic(response.Parameters, 6, out string animalName);
        GameUtils.TryReadDic(response.Parameters, 7, out string faction);
        GameUtils.TryReadDic(response.Parameters, 8, out string ownerName);
        GameUtils.TryReadDic(response.Parameters, 9, out byte star);
        GameUtils.TryReadDic(response.Parameters, 10, out int power);

        var modelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == modelId);
        if (modelMeta == null) return;
        var vm = new AttackMemberViewModel(star, power)
        {
            ModelName = modelMeta.Name,
            AnimalName = animalName,
            OwnerName = ownerName,
            FactionName = faction,
            Level = 80,
            Id = id,
        };
        vm.Status = cityAnimalStatus;
        vm.RemainSecond = remainSecond;
        // This handler does not look for an existing row with the same id, so repeating the same
        // add event gives two rows.
        AttackList.Add(vm);

        vm.UpdateCountDown(false);
    }

    /// <summary>
    /// Replaces a row: it removes the old entry by id, then inserts a new row at the server's
    /// position, counted after the removal.
    /// </summary>
    private void On攻城战_进攻列表_更新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        GameUtils.TryReadDic(response.Parameters, 2, out short position);
        GameUtils.TryReadDic(response.Parameters, 3, out short modelId);
        GameUtils.TryReadDic(response.Parameters, 4, out CityAnimalStatus cityAnimalStatus);
        GameUtils.TryReadDic(response.Parameters, 5, out short remainSecond);
        GameUtils.TryReadDic(response.Parameters, 6, out byte star);
        GameUtils.TryReadDic(response.Parameters, 7, out int power);

        // The old row, if found, is kept in member so that its name, owner and faction can be
        // carried over, since the update parameters do not include them.
        var member = AttackList.FirstOrDefault(p => p.Id == id);
        if (member != null)
        {
            AttackList.Remove(member);
        }

        var modelMeta = MetaTable<ModelObject>.ItemList.FirstOrDefault(p => p.Id == modelId);
        // If the model id is unknown, the old row has already been removed and nothing is
        // inserted, so the update ends up deleting the unit.
        if (modelMeta == null) return;
        // When no old row existed, the name, owner and faction fields come out null.
        var vm = new AttackMemberViewModel(star, power)
        {
            ModelName = modelMeta.Name,
            AnimalName = member?.AnimalName,
            OwnerName = member?.OwnerName,
            FactionName = member?.FactionName,
            Level = 80,
            Id = id,
        };
        vm.Status = cityAnimalStatus;
        vm.RemainSecond = remainSecond;
        // Position 0 places the row first. Any value other than 0 through Count depends on how
        // ObservableList.Insert handles it.
        AttackList.Insert(position, vm);

        vm.UpdateCountDown(false);

        Debug.LogFormat("On攻城战_进攻列表_更新 {0},{1},{2},{3},{4}", id, position, modelId, cityAnimalStatus, remainSecond);
    }

    /// <summary>
    /// Removes the unit by id; ids not in the list are ignored apart from the log line.
    /// </summary>
    private void On攻城战_进攻列表_删除(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out ObjectId id);
        var member = AttackList.FirstOrDefault(p => p.Id == id);
        if (member != null)
        {
            AttackList.Remove(member);
        }
        Debug.LogFormat("On攻城战_进攻列表_删除 {0}", id);
    }

    /// <summary>
    /// Rebuilds LogList from a list of dictionaries holding the battle id and text. Unlike the unit
    /// lists, each Add raises its own notification.
    /// </summary>
    private void On攻城战_城池战报(EventData response)
    {
        // The rows are cleared before the list is read, so a reply with no usable list still
        // empties the report tab.
        LogList.Clear();
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        foreach (Dictionary<byte, object> dic in list)
        {
            GameUtils.TryReadDic(dic, 1, out ObjectId BattleId);
            GameUtils.TryReadDic(dic, 2, out string Content);

            var vm = new CityBattleLogViewModel()
            {
                Content = Content,
                BattleId = BattleId,
            };

            vm.ClickCommand = new DelegateCommand(() =>
            {
                OnClickBattleLog(vm);
            });
            LogList.Add(vm);
        }
    }
}
