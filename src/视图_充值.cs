/*
 * Backs a recharge screen with bindable state: the scalar properties raise change notifications
 * through SetProperty, and the nested view models fill the observable lists. While the component
 * is enabled, it listens for server events. Each data handler reads numbered keys from the event
 * parameters with GameUtils.TryReadDic, then either overwrites scalar properties or clears and
 * rebuilds one list. User actions reach the server through NetworkFactory.SendOperationEvent,
 * mostly from DelegateCommand closures that capture the clicked row's view model. Opening the view
 * requests base data and resets the tab, and switching tabs requests that tab's data, whose reply
 * arrives later through the matching listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_充值 : BaseViewModel<视图_充值>
{
    /// <summary>
    /// Growth-fund rows, cleared and rebuilt by On福利_成长基金_全部信息 on every reply, so rows from an
    /// earlier reply never survive.
    /// </summary>
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();


    /// <summary>
    /// Stage rows for the monthly-card panel, replaced wholesale by On福利_月卡状态.
    /// </summary>
    public ObservableList<MonthItemViewModel> MonthItemList { get; set; } = new ObservableList<MonthItemViewModel>();



    /// <summary>
    /// Popup item list built by OnClickShopItemProp from one shop item's PropList and shown while
    /// ShowPropList is true.
    /// </summary>
    public ObservableList<PropItemViewModel> PropViewModelList { get; set; } = new ObservableList<PropItemViewModel>();


    public ObservableList<ShopItemViewModel> ShopItemList { get; set; } = new ObservableList<ShopItemViewModel>();


    /// <summary>
    /// Cumulative-pay reward rows, replaced wholesale by On充值_发送累充列表.
    /// </summary>
    public ObservableList<TotalPayItemViewModel> TotalPayItemList { get; set; } = new ObservableList<TotalPayItemViewModel>();


    /// <summary>
    /// One item icon with its count; its ClickCommand opens the static detail view for the item's
    /// metadata entry.
    /// </summary>
    public class PropItemViewModel : BindableObject
    {
        private string _sprite;
        private int _amount;
        private ICommand _clickCommand;
        private bool _isReceived;

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        public int Amount
        {
            get { return _amount; }
            set { SetProperty(ref _amount, value); }
        }

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        public bool IsReceived
        {
            get { return _isReceived; }
            set { SetProperty(ref _isReceived, value); }
        }
    }


    /// <summary>
    /// One growth-fund row, filled from a FundItemContract by Setup, with BuyCommand wired by the
    /// handler that creates it.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        private string _fundName;
        private bool _active;
        private int _price;
        private int _monthRate;
        private int _dayReturn;
        private int _monthReturn;
        private int _remainAmount;
        private int _pendingAmount;
        private int _profit;
        private ICommand _buyCommand;

        /// <summary>
        /// Copied from the contract and sent back as the only parameter of the buy operation, so it
        /// must keep the server's value unchanged.
        /// </summary>
        public byte Id;

        /// <summary>
        /// Copies the contract field by field, raising a change notification for each property that
        /// changes; only MonthReturn is derived rather than copied.
        /// </summary>
        public void Setup(FundItemContract c)
        {
            Id = c.Id;
            Price = c.Price;                     // 价格
            MonthRate = c.MonthRate;
            DayReturn = c.DayReturn;
            // Shown as gain net of the price, e.g. MonthReturn 150 and Price 100 give 50; a return
            // below the price gives a negative value.
            MonthReturn = c.MonthReturn - c.Price;
            RemainAmount = c.RemainAmount;
            PendingAmount = c.PendingAmount;
            Profit = c.Profit;
            FundName = c.Name;
            Active = c.Active;
        }

        public string FundName
        {
            get { return _fundName; }
            set { SetProperty(ref _fundName, value); }
        }

        public bool Active
        {
            get { return _active; }
            set { SetProperty(ref _active, value); }
        }

        public int Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value); }
        }

        public int MonthRate
        {
            get { return _monthRate; }
            set { SetProperty(ref _monthRate, value); }
        }

        public int DayReturn
        {
            get { return _dayReturn; }
            set { SetProperty(ref _dayReturn, value); }
        }

        public int MonthReturn
        {
            get { return _monthReturn; }
            set { SetProperty(ref _monthReturn, value); }
        }

        public int RemainAmount
        {
            get { return _remainAmount; }
            set { SetProperty(ref _remainAmount, value); }
        }

        public int PendingAmount
        {
            get { return _pendingAmount; }
            set { SetProperty(ref _pendingAmount, value); }
        }

        public int Profit
        {
            get { return _profit; }
            set { SetProperty(ref _profit, value); }
        }

        public ICommand BuyCommand
        {
            get { return _buyCommand; }
            set { SetProperty(ref _buyCommand, value); }
        }
    }

    /// <summary>
    /// One shop entry; Sn identifies it to the purchase operation, and PropList holds the item ids
    /// and counts that the icon popup displays.
    /// </summary>
    public class ShopItemViewModel : BindableObject
    {
        private string _title;
        private string _content;
        private string _sprite;
        private string _listPrice;
        private string _realPrice;
        private int _giftAmount;
        private ICommand _clickCommand;
        private ICommand _clickPropCommand;

        public string Sn;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public string Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }

        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        public string ListPrice
        {
            get { return _listPrice; }
            set { SetProperty(ref _listPrice, value); }
        }

        public string RealPrice
        {
            get { return _realPrice; }
            set { SetProperty(ref _realPrice, value); }
        }

        public int GiftAmount
        {
            get { return _giftAmount; }
            set { SetProperty(ref _giftAmount, value); }
        }

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        public ICommand ClickPropCommand
        {
            get { return _clickPropCommand; }
            set { SetProperty(ref _clickPropCommand, value); }
        }

        /// <summary>
        /// A plain list with no change notifications: its content is read only when the icon is
        /// clicked and copied into PropViewModelList.
        /// </summary>
        public List<IntIntItem> PropList = new List<IntIntItem>();
    }

    /// <summary>
    /// One cumulative-pay reward row; AwardId is what the claim operation sends, and Status comes
    /// straight from the server reply.
    /// </summary>
    public class TotalPayItemViewModel : BindableObject
    {
        private string _awardName;
        private ICommand _clickCommand;
        private TotalPayItemStatus _status;

        public byte AwardId;

        public string AwardName
        {
            get { return _awardName; }
            set { SetProperty(ref _awardName, value); }
        }

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        public TotalPayItemStatus Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        /// <summary>
        /// Holds only the items whose id was found in the PropObject metadata table, so it can be
        /// shorter than the list the server sent.
        /// </summary>
        public ObservableList<PropItemViewModel> PropList { get; set; } = new ObservableList<PropItemViewModel>();
    }

    public class MonthItemViewModel : BindableObject
    {
        private string _name;
        private string _desc;
        private int _score;
        /// <summary>
        /// Set to green for the row whose id matches the current stage and to white for every other
        /// row.
        /// </summary>
        private Color _color;

        public int Id;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Desc
        {
            get { return _desc; }
            set { SetProperty(ref _desc, value); }
        }

        public int Score
        {
            get { return _score; }
            set { SetProperty(ref _score, value); }
        }

        public Color Color
        {
            get { return _color; }
            set { SetProperty(ref _color, value); }
        }
    }

    /// <summary>
    /// Every listener added here is removed in OnDisable with the same handler, so a disabled view
    /// receives no replies and enabling it again does not double-subscribe; C# delegates built from
    /// the same method on the same instance compare equal, which is what lets removal match.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddEventListener(EventCode.CurrencyUpdated, OnCurrencyUpdated);
        NetworkFactory.AddSubEventListener(SubEventCode.购买商品里程碑_商品下单, On订单_商品下单);
        NetworkFactory.AddSubEventListener(SubEventCode.充值_基础数据, On充值_基础数据);
        NetworkFactory.AddSubEventListener(SubEventCode.充值_发送累充列表, On充值_发送累充列表);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_月卡状态, On福利_月卡状态);
        NetworkFactory.AddSubEventListener(SubEventCode.里程碑_打开充值界面, On打开充值);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_成长基金_全部信息, On福利_成长基金_全部信息);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveEventListener(EventCode.CurrencyUpdated, OnCurrencyUpdated);
        NetworkFactory.RemoveSubEventListener(SubEventCode.购买商品里程碑_商品下单, On订单_商品下单);
        NetworkFactory.RemoveSubEventListener(SubEventCode.充值_基础数据, On充值_基础数据);
        NetworkFactory.RemoveSubEventListener(SubEventCode.充值_发送累充列表, On充值_发送累充列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_月卡状态, On福利_月卡状态);
        NetworkFactory.RemoveSubEventListener(SubEventCode.里程碑_打开充值界面, On打开充值);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_成长基金_全部信息, On福利_成长基金_全部信息);
    }

    /// <summary>
    /// Key 1 holds a list of dictionaries, each of which is deserialized into a FundItemContract
    /// and turned into one row.
    /// </summary>
    void On福利_成长基金_全部信息(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        Debug.LogFormat("------------ On福利_成长基金_全部信息 {0}", list.Count);
        // Clearing first makes a repeated reply replace the rows instead of appending duplicates.
        ItemList.Clear();
        foreach (Dictionary<byte, object> dic in list)
        {
            FundItemContract c = new FundItemContract();
            NetworkDataContract<FundItemContract>.Deserialize(dic, c);

            ItemViewModel vm = new ItemViewModel();
            // vm is declared inside the loop, so each command's closure captures its own row, and
            // a click buys that row's fund.
            vm.BuyCommand = new DelegateCommand(() => { OnBuyCommand(vm); });
            vm.Setup(c);
            ItemList.Add(vm);
        }
    }

    /// <summary>
    /// Sends only the fund's byte Id; the refreshed fund list, if any, arrives through the fund
    /// listener.
    /// </summary>
    void OnBuyCommand(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_成长基金_购买, vm.Id);
    }

    /// <summary>
    /// Claim-all request with no parameters.
    /// </summary>
    public void 一键领取收益()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_成长基金_一键领取盈利);
    }

    #region Properties
    [SerializeField] int _playerId;
    public int PlayerId
    {
        get { return _playerId; }
        set { SetProperty(ref _playerId, value); }
    }

    [SerializeField] bool _isActive;
    public bool IsActive
    {
        get { return _isActive; }
        set { SetProperty(ref _isActive, value); }
    }

    [SerializeField] bool _isReceived;
    public bool IsReceived
    {
        get { return _isReceived; }
        set { SetProperty(ref _isReceived, value); }
    }

    /// <summary>
    /// Holds the expiry already formatted as text, so bindings display it without further
    /// conversion.
    /// </summary>
    [SerializeField] string _expireAt;
    public string ExpireAt
    {
        get { return _expireAt; }
        set { SetProperty(ref _expireAt, value); }
    }

    [SerializeField] bool _showPanel;
    public bool ShowPanel
    {
        get { return _showPanel; }
        set { SetProperty(ref _showPanel, value); }
    }

    [SerializeField] byte _stage;
    public byte Stage
    {
        get { return _stage; }
        set { SetProperty(ref _stage, value); }
    }

    [SerializeField] int _score;
    public int Score
    {
        get { return _score; }
        set { SetProperty(ref _score, value); }
    }

    /// <summary>
    /// Created once in OnStart; bound buttons trigger OnReceiveCommand.
    /// </summary>
    [SerializeField] ICommand _receiveCommand;

    public ICommand ReceiveCommand
    {
        get { return _receiveCommand; }
        set { SetProperty(ref _receiveCommand, value); }
    }
    #endregion
    /// <summary>
    /// Keys 1 to 6 carry stage (byte), score, expiry time, active flag, received flag and the stage
    /// list, in that order; the scalar values are applied before the list so the row colouring can
    /// compare against the new stage.
    /// </summary>
    private void On福利_月卡状态(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out byte stage);
        GameUtils.TryReadDic(response.Parameters, 2, out int score);
        GameUtils.TryReadDic(response.Parameters, 3, out DateTime expireAt);
        GameUtils.TryReadDic(response.Parameters, 4, out bool isActive);
        GameUtils.TryReadDic(response.Parameters, 5, out bool isReceived);
        GameUtils.TryReadDic(response.Parameters, 6, out IList list);
        Debug.LogFormat("On福利_月卡状态 {0},{1}", stage, list.Count);

        Stage = stage;
        Score = score;
        IsActive = isActive;
        IsReceived = isReceived;
        // Keeps the date part only and drops the time of day.
        ExpireAt = expireAt.ToString("yyyy-MM-dd");

        // Each stage dictionary uses its own keys 1 to 4 for id, name, description and score.
        MonthItemList.Clear();
        foreach (Dictionary<byte, object> dic in list)
        {
            MonthItemViewModel vm = new MonthItemViewModel();
            GameUtils.TryReadDic(dic, 1, out byte id);
            GameUtils.TryReadDic(dic, 2, out string name);
            GameUtils.TryReadDic(dic, 3, out string desc);
            GameUtils.TryReadDic(dic, 4, out int s);
            // For example, with stage 2 only the row whose id is 2 turns green; if no id matches,
            // every row stays white.
            vm.Color = id == stage ? Color.green : Color.white;
            vm.Id = id;
            vm.Name = name;
            vm.Desc = desc;
            vm.Score = s;
            MonthItemList.Add(vm);
        }
    }

    /// <summary>
    /// Reads no data; the event alone opens the recharge node through the graph loader.
    /// </summary>
    private void On打开充值(EventData response)
    {
        GraphNodeLoader.LoadNode("其他", "充值");
    }



    /// <summary>
    /// Key 1 is the reward list and key 2 the running total; each reward dictionary gives id, name,
    /// item list and status under keys 1 to 4.
    /// </summary>
    private void On充值_发送累充列表(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        GameUtils.TryReadDic(response.Parameters, 2, out int totalPay);

        // Integer division truncates, e.g. 12345 becomes 123 and any value below 100 becomes 0.
        TotalPay = totalPay / 100;
        TotalPayItemList.Clear();
        foreach (Dictionary<byte, object> dic in list)
        {
            GameUtils.TryReadDic(dic, 1, out byte awardId);
            GameUtils.TryReadDic(dic, 2, out string awardName);
            GameUtils.TryReadDic(dic, 3, out IList plist);
            GameUtils.TryReadDic(dic, 4, out TotalPayItemStatus status);
            TotalPayItemViewModel vm = new TotalPayItemViewModel();
            vm.AwardId = awardId;
            vm.Status = status;
            vm.AwardName = awardName;

            // Every element is cast to IntIntItem, so the list must contain only that type.
            foreach (IntIntItem item in plist)
            {
                var vm2 = new PropItemViewModel();

                // Linear scan of the metadata table for each item.
                PropObject meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);

                // Items unknown to the metadata table are skipped rather than shown with an empty
                // icon.
                if (meta == null)
                {
                    continue;
                }

                vm2.Sprite = meta.Icon;
                vm2.Amount = item.V;
                // meta is scoped to this iteration, so each icon opens its own item's details.
                vm2.ClickCommand = new DelegateCommand(() => { 视图_道具静态详情.Show(meta); });

                vm.PropList.Add(vm2);
            }

            // The closure captures this row, so the claim sends this row's AwardId.
            vm.ClickCommand = new DelegateCommand(() => { OnClickReceiveCommand(vm); });

            TotalPayItemList.Add(vm);
        }
    }

    /// <summary>
    /// Seventeen keys: a pending flag, six values for ShowB1 to ShowB6, two counters, six step
    /// bytes, a flag and a remaining amount for W1.
    /// </summary>
    private void On充值_基础数据(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out bool hasPendingItem);
        GameUtils.TryReadDic(response.Parameters, 2, out int b1);
        GameUtils.TryReadDic(response.Parameters, 3, out int b2);
        GameUtils.TryReadDic(response.Parameters, 4, out int b3);
        GameUtils.TryReadDic(response.Parameters, 5, out int b4);
        GameUtils.TryReadDic(response.Parameters, 6, out int b5);
        GameUtils.TryReadDic(response.Parameters, 7, out int b6);
        GameUtils.TryReadDic(response.Parameters, 8, out int c1);
        GameUtils.TryReadDic(response.Parameters, 9, out int c2);
        GameUtils.TryReadDic(response.Parameters, 10, out byte step1);
        GameUtils.TryReadDic(response.Parameters, 11, out byte step2);
        GameUtils.TryReadDic(response.Parameters, 12, out byte step3);
        GameUtils.TryReadDic(response.Parameters, 13, out byte step4);
        GameUtils.TryReadDic(response.Parameters, 14, out byte step5);
        GameUtils.TryReadDic(response.Parameters, 15, out bool showW1);
        GameUtils.TryReadDic(response.Parameters, 16, out int r1);
        GameUtils.TryReadDic(response.Parameters, 17, out byte step6);

        // Assigning false first means a true value always passes through a false-to-true change,
        // even when the property was already true.
        HasPendingItem = false;
        HasPendingItem = hasPendingItem;

        // All six flags are reset before the checks below, so a flag ends up true only when its
        // value is exactly 0; e.g. b3 = 5 leaves ShowB3 false, while b3 = 0 makes it true.
        ShowB1 = false;
        ShowB2 = false;
        ShowB3 = false;
        ShowB4 = false;
        ShowB5 = false;
        ShowB6 = false;
        Debug.LogFormat("c2 is " + c2);
        // Remaining counts derived from fixed limits of 1 and 3: c1 = 0 gives 1, c1 = 1 gives 0,
        // and c2 = 1 gives 2; values above the limit give negative numbers.
        PayC1Amount = 1 - c1;
        PayC2Amount = 3 - c2;
        PayStep1 = step1;
        PayStep2 = step2;
        PayStep3 = step3;
        PayStep4 = step4;
        PayStep5 = step5;
        PayStep6 = step6;
        ShowW1 = showW1;
        W1RemainAmount = r1;
        if (b1 == 0)
            ShowB1 = true;
        if (b2 == 0)
            ShowB2 = true;
        if (b3 == 0)
            ShowB3 = true;
        if (b4 == 0)
            ShowB4 = true;
        if (b5 == 0)
            ShowB5 = true;
        if (b6 == 0)
            ShowB6 = true;
    }

    #region Properties
    [SerializeField] int _totalPay;
    public int TotalPay
    {
        get { return _totalPay; }
        set { SetProperty(ref _totalPay, value); }
    }
    
    
    /// <summary>
    /// Byte-backed tab ids; ClickPageTab parses its string argument into this type, so bound tab
    /// names must match these member names or their numbers.
    /// </summary>
    public enum PayPageTab: byte
    {
        超值礼包 = 0 , 限时礼包 = 1 , 累积充值 =2, 超级月卡 = 3 , 成长基金 = 4 ,
    }

    [SerializeField] PayPageTab _pageTab;
    public PayPageTab PageTab
    {
        get { return _pageTab; }
        set { SetProperty(ref _pageTab, value); }
    }

    [SerializeField] int _rmb;
    public int Rmb
    {
        get { return _rmb; }
        set { SetProperty(ref _rmb, value); }
    }

    [SerializeField] bool _showB1;
    public bool ShowB1
    {
        get { return _showB1; }
        set { SetProperty(ref _showB1, value); }
    }

    [SerializeField] bool _showB2;
    public bool ShowB2
    {
        get { return _showB2; }
        set { SetProperty(ref _showB2, value); }
    }

    [SerializeField] bool _showB3;
    public bool ShowB3
    {
        get { return _showB3; }
        set { SetProperty(ref _showB3, value); }
    }

    [SerializeField] bool _showB4;
    public bool ShowB4
    {
        get { return _showB4; }
        set { SetProperty(ref _showB4, value); }
    }

    [SerializeField] bool _showB5;
    public bool ShowB5
    {
        get { return _showB5; }
        set { SetProperty(ref _showB5, value); }
    }

    [SerializeField] bool _showB6;
    public bool ShowB6
    {
        get { return _showB6; }
        set { SetProperty(ref _showB6, value); }
    }

    [SerializeField] int _w1RemainAmount;
    public int W1RemainAmount
    {
        get { return _w1RemainAmount; }
        set { SetProperty(ref _w1RemainAmount, value); }
    }

    /// <summary>
    /// Holds 1 minus the server's c1 value, set only by On充值_基础数据.
    /// </summary>
    [SerializeField] int _payC1Amount;
    public int PayC1Amount
    {
        get { return _payC1Amount; }
        set { SetProperty(ref _payC1Amount, value); }
    }

    /// <summary>
    /// Holds 3 minus the server's c2 value, set only by On充值_基础数据.
    /// </summary>
    [SerializeField] int _payC2Amount;
    public int PayC2Amount
    {
        get { return _payC2Amount; }
        set { SetProperty(ref _payC2Amount, value); }
    }

    [SerializeField] byte _payStep1;
    public byte PayStep1
    {
        get { return _payStep1; }
        set { SetProperty(ref _payStep1, value); }
    }

    [SerializeField] byte _payStep2;
    public byte PayStep2
    {
        get { return _payStep2; }
        set { SetProperty(ref _payStep2, value); }
    }

    [SerializeField] byte _payStep3;
    public byte PayStep3
    {
        get { return _payStep3; }
        set { SetProperty(ref _payStep3, value); }
    }

    [SerializeField] byte _payStep4;
    public byte PayStep4
    {
        get { return _payStep4; }
        set { SetProperty(ref _payStep4, value); }
    }

    [SerializeField] byte _payStep5;
    public byte PayStep5
    {
        get { return _payStep5; }
        set { SetProperty(ref _payStep5, value); }
    }

    [SerializeField] byte _payStep6;

    public byte PayStep6
    {
        get { return _payStep6; }
        set { SetProperty(ref _payStep6, value); }
    }

    [SerializeField] bool _showW1;
    public bool ShowW1
    {
        get { return _showW1; }
        set { SetProperty(ref _showW1, value); }
    }

    [SerializeField] bool _hasPendingItem;
    public bool HasPendingItem
    {
        get { return _hasPendingItem; }
        set { SetProperty(ref _hasPendingItem, value); }
    }

    [SerializeField] bool _showFirstPay;
    public bool ShowFirstPay
    {
        get { return _showFirstPay; }
        set { SetProperty(ref _showFirstPay, value); }
    }

    [SerializeField] string _modelName;
    public string ModelName
    {
        get { return _modelName; }
        set { SetProperty(ref _modelName, value); }
    }

    [SerializeField] int _crystal;
    public int Crystal
    {
        get { return _crystal; }
        set { SetProperty(ref _crystal, value); }
    }

    [SerializeField] int _gold;
    public int Gold
    {
        get { return _gold; }
        set { SetProperty(ref _gold, value); }
    }

    [SerializeField] bool _showPropList;
    public bool ShowPropList
    {
        get { return _showPropList; }
        set { SetProperty(ref _showPropList, value); }
    }

    [SerializeField] string _title;
    public string Title
    {
        get { return _title; }
        set { SetProperty(ref _title, value); }
    }

    [SerializeField] string _desc;

    public string Desc
    {
        get { return _desc; }
        set { SetProperty(ref _desc, value); }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Sends the row's AwardId; this method does not change the row's Status locally.
    /// </summary>
    void OnClickReceiveCommand(TotalPayItemViewModel vm)
    {
        Debug.LogFormat("点击领取:" + vm.AwardName);

        NetworkFactory.SendOperationEvent(OperationEventCode.充值_领取累积充值奖励, vm.AwardId);
    }

    /// <summary>
    /// Keys 1 to 5 are read as strings; only prepayid is handed to the Java activity through its
    /// alipay method, and a false result shows a top message instead.
    /// </summary>
    private void On订单_商品下单(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out string prepayid);
        GameUtils.TryReadDic(response.Parameters, 2, out string package);
        GameUtils.TryReadDic(response.Parameters, 3, out string noncestr);
        GameUtils.TryReadDic(response.Parameters, 4, out string timestamp);
        GameUtils.TryReadDic(response.Parameters, 5, out string sign);

        Debug.LogFormat("AAA商品下单成功:prepay_id={0}", prepayid);
        // The using block assigns the static jo field and disposes the Java object wrapper once
        // the call returns.
        using (jo = new AndroidJavaObject("com.dalravan.game.alipay.AlipayActivity"))
        {
            var ret = jo.Call<bool>("alipay", prepayid);
            if (!ret)
            {
                Components.IPL.Scripts.TopMessageViewModel.Show("未安装支付宝");
            }
        }
    }

    private static AndroidJavaObject jo;
    /// <summary>
    /// Hands the url to GameManager's 打开淘宝 method, which does the opening.
    /// </summary>
    public void 充余额(string url)
    {
        GameManager.Instance.打开淘宝(url);
    }




    private void 里程碑_领取首冲奖励_完成(EventData response)
    {
        Debug.LogFormat("首充奖励成功领取");
    }

    private void 里程碑_首次充值_完成(EventData response)
    {
        Debug.LogFormat("首充已经完成");
    }

    /// <summary>
    /// Key 1 is the crystal count and key 2 the gold count; both overwrite the bound values.
    /// </summary>
    private void OnCurrencyUpdated(EventData eventData)
    {
        GameUtils.TryReadDic(eventData.Parameters, 1, out int crystal);
        GameUtils.TryReadDic(eventData.Parameters, 2, out int gold);
        Crystal = crystal;
        Gold = gold;
    }

    #endregion

    /// <summary>
    /// Sets the default model name and creates the receive command once, before the view is shown.
    /// </summary>
    protected override void OnStart()
    {
        ModelName = "关羽";
        ReceiveCommand = new DelegateCommand(OnReceiveCommand);
    }

    void OnReceiveCommand()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_月卡激活领取);
    }
    
    
    /// <summary>
    /// "__Internal" binds to functions linked statically into the app binary, as Unity does on
    /// builds where native plugins are compiled in.
    /// </summary>
    [DllImport("__Internal")]
    private static extern bool _isWechatInstalled();
    
    [DllImport("__Internal")]
    public static extern void _WechatPay(string prepayid, string package, string noncestr, string timestamp,
        string sign);

    /// <summary>
    /// Sends the monthly-card purchase operation with no parameters.
    /// </summary>
    public void 购买月卡(string sn)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.福利_购买月卡);
    }


    /// <summary>
    /// Requests fresh base data and first-recharge info on every show and resets to the first tab;
    /// the replies update the view through the listeners registered in OnEnable.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.充值_基础数据);
        NetworkFactory.SendOperationEvent(OperationEventCode.里程碑_首次充值_信息);
        PageTab = PayPageTab.超值礼包;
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
    /// Sends the item's sn followed by the constant 1.
    /// </summary>
    public void 官方充值(string sn)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.购买商品和钻石_新, sn, 1);
    }
    
    

    


    private void LoadShopItems()
    {
    }

    /// <summary>
    /// Forwards the clicked entry's Sn to 官方充值.
    /// </summary>
    void OnClickShopItem(ShopItemViewModel vm1)
    {
        Debug.LogFormat("点击了物品:" + vm1.Title);

        官方充值(vm1.Sn);
    }

    /// <summary>
    /// Rebuilds the popup from the clicked entry: the title and description are copied, items
    /// missing from the metadata table are dropped, and the popup is shown only after the list is
    /// filled.
    /// </summary>
    void OnClickShopItemProp(ShopItemViewModel vm1)
    {
        Debug.LogFormat("点击了物品图标:" + vm1.PropList.Count);
        PropViewModelList.Clear();
        Title = vm1.Title;
        Desc = vm1.Content;
        foreach (IntIntItem item in vm1.PropList)
        {
            PropItemViewModel vm = new PropItemViewModel();
            PropObject meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
            if (meta != null)
            {
                vm.Sprite = meta.Icon;
                vm.Amount = item.V;
                vm.ClickCommand = new DelegateCommand(() => { 视图_道具静态详情.Show(meta); });
                PropViewModelList.Add(vm);
            }
        }

        ShowPropList = true;
    }

    /// <summary>
    /// Hides the popup; PropViewModelList is kept until the next icon click rebuilds it.
    /// </summary>
    public void 关闭道具列表()
    {
        ShowPropList = false;
    }

    /// <summary>
    /// Enum.TryParse accepts member names and numeric strings, e.g. "累积充值" or "2" both select the
    /// cumulative-pay tab, and an unparsable name falls back to the first tab. A number that
    /// matches no member, such as "9", still parses, and then none of the branches below sends a
    /// request.
    /// </summary>
    public void ClickPageTab(string tabName)
    {
        if (Enum.TryParse(tabName, out PayPageTab pageTab))
        {
            PageTab = pageTab;
        }
        else
        {
            PageTab = PayPageTab.超值礼包;
        }

        // Only four tabs fetch data; 超值礼包 sends nothing because its data already comes from the
        // request made in OnShowStart.
        if (PageTab == PayPageTab.累积充值)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.充值_打开累积充值面板);
        }
        else if (PageTab == PayPageTab.超级月卡)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.福利_杀价基础信息);
        }
        else if (PageTab == PayPageTab.成长基金)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.福利_成长基金_打开面板);
        }
        else if (PageTab == PayPageTab.限时礼包)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.里程碑_打开充值界面);
        }
    }
}
