/*
 * Drives a shop screen. When shown, it hides the detail panel and asks the server for the item
 * list. It then rebuilds ViewModelList from the reply, sorted by Order, and patches an item's
 * remaining amount when an update event for that item's id arrives. Clicking an item makes it the
 * only selected one, copies its fields into the detail properties, opens the detail panel and
 * resets the quantity to 1. Quantity changes from the add, reduce and text-input paths all end in
 * SetTotalAmount, which clamps the quantity between 1 and Amount and recomputes TotalPrice from
 * TotalAmount and SinglePrice; the buy command sends Id with the current quantity.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class 视图_商城 : BaseViewModel<视图_商城>
{
    /// <summary>
    /// Reads GameManager.CanPay on every get; it has no backing field and no SetProperty call, so
    /// it raises no change notification of its own.
    /// </summary>
    public bool CanPay
    {
        get
        {
            return GameManager.CanPay;
        }
    }

    bool _showRightDetail;
    /// <summary>
    /// Gates quantity edits: SetTotalAmount returns without changing anything while this is false,
    /// so it must be set true before the first SetTotalAmount call for a selected item.
    /// </summary>
    public bool ShowRightDetail
    {
        get
        {
            return _showRightDetail;
        }
        set
        {
            SetProperty(ref _showRightDetail, value);
        }
    }

    /// <summary>
    /// Rebuilt from scratch on every list reply, so it holds only the latest reply's items, in
    /// ascending Order; item updates and clicks find entries in it by Id.
    /// </summary>
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

    #region 商城
    void OnDisable()
    {
        // Removes the same two handlers that OnEnable adds, so a disabled view no longer receives
        // list replies or item updates.
        NetworkFactory.RemoveSubEventListener((SubEventCode)3810, On官方商城_获取列表V2);
        NetworkFactory.RemoveSubEventListener((SubEventCode)3802, On官方商城_物品更新);
    }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener((SubEventCode)3810, On官方商城_获取列表V2);
        NetworkFactory.AddSubEventListener((SubEventCode)3802, On官方商城_物品更新);
    }

    /// <summary>
    /// Sets BuyAmount on the listed item whose Id matches key 1 to the value in key 2; when no
    /// listed item has that Id, nothing changes. The detail panel's Amount cap was copied at click
    /// time and is not touched here, so it takes the new value only when the item is clicked again.
    /// </summary>
    void On官方商城_物品更新(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int shopId);
        GameUtils.TryReadDic(response.Parameters, 2, out int amount);
        var vm = ViewModelList.FirstOrDefault(p => p.Id == shopId);
        if (vm != null)
        {
            vm.BuyAmount = amount;
        }
    }

    // 打开商城时获取商品列表
    void On官方商城_获取列表V2(EventData response)
    {
        // 填充列表
        GameUtils.TryReadDic(response.Parameters,1,out IList list);
        // Clearing first makes each reply replace the list rather than append to it; the detail
        // properties and ShowRightDetail keep their values.
        ViewModelList.Clear();
        // The foreach casts each list element to Dictionary<byte, object>, so an element of any
        // other type throws InvalidCastException.
        foreach (Dictionary<byte, object> one in list)
        {
            var obj = new ShopItemContract();
            var vm = new ItemViewModel();

            Hope.Common.Protocol.NetworkDataContract<ShopItemContract>.Deserialize(one,obj);

            // Setup copies the contract into the view model, and AddOne then attaches the click
            // command before the item enters the list.
            vm.Setup(obj);
            AddOne(vm);
        }

        // Sorting only after all items are added gives ascending Order; for example, orders 3, 1,
        // 2 come out as 1, 2, 3.
        ViewModelList.Sort((x,y)=>x.Order.CompareTo(y.Order));
    }
    #endregion

    #region 右侧详情区

    ICommand _addAmountCommand;
    public ICommand AddAmountCommand
    {
        get
        {
            return _addAmountCommand;
        }
        set
        {
            SetProperty(ref _addAmountCommand, value);
        }
    }

    ICommand _reduceAmountCommand;
    public ICommand ReduceAmountCommand
    {
        get
        {
            return _reduceAmountCommand;
        }
        set
        {
            SetProperty(ref _reduceAmountCommand, value);
        }
    }

    /// <summary>
    /// Chosen quantity kept as text. Its only writers store an int's ToString or "1", so the
    /// Convert.ToInt32 calls that read it back get a number; it is null until the first write.
    /// </summary>
    string _totalAmount;
    public string TotalAmount
    {
        get
        {
            return _totalAmount;
        }
        set
        {
            SetProperty(ref _totalAmount, value);
        }
    }

    /// <summary>
    /// Unit price as text, written only by SetSinglePrice, so it is never below 1 once an item has
    /// been clicked.
    /// </summary>
    string _singlePrice;
    public string SinglePrice
    {
        get
        {
            return _singlePrice;
        }
        set
        {
            SetProperty(ref _singlePrice, value);
        }
    }

    long _totalPrice;
    public long TotalPrice
    {
        get
        {
            return _totalPrice;
        }
        set
        {
            SetProperty(ref _totalPrice, value);
        }
    }

    /// <summary>
    /// Upper limit for the quantity, not the chosen quantity, which lives in TotalAmount.
    /// </summary>
    int _amount;
    public int Amount
    {
        get
        {
            return _amount;
        }
        set
        {
            SetProperty(ref _amount, value);
        }
    }

    /// <summary>
    /// Shop item id of the selected entry, sent by OnClickBuy; it stays 0 until an item is clicked.
    /// </summary>
    short _id;
    public short Id
    {
        get
        {
            return _id;
        }
        set
        {
            SetProperty(ref _id, value);
        }
    }

    string _propName;
    public string PropName
    {
        get
        {
            return _propName;
        }
        set
        {
            SetProperty(ref _propName, value);
        }
    }

    string _desc;
    public string Desc
    {
        get
        {
            return _desc;
        }
        set
        {
            SetProperty(ref _desc, value);
        }
    }
    string _sprite;
    public string Sprite
    {
        get
        {
            return _sprite;
        }
        set
        {
            SetProperty(ref _sprite, value);
        }
    }
    #endregion

    #region 操作
    public ICommand BuyCommand
    {
        get
        {
            return _buyCommand;
        }
        set
        {
            SetProperty(ref _buyCommand, value);
        }
    }
    #endregion

    protected override void OnStart()
    {
        // The commands are created once here and reused for the life of the view; each one reads
        // the detail properties when it runs.
        AddAmountCommand = new DelegateCommand(OnAddAmount);
        ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
        BuyCommand = new DelegateCommand(OnClickBuy);
    }

    protected override void OnShowStart()
    {

        Debug.LogFormat("--------- fuck 1");
        // 默认先将右侧隐藏
        ShowRightDetail = false;
        // The reply arrives as sub event 3810 and is handled by On官方商城_获取列表V2 through the listener
        // that OnEnable registers.
        NetworkFactory.SendOperationEvent((OperationEventCode)3810);
    }

    protected void AddOne(ItemViewModel vm)
    {
        // The lambda captures this vm, so each item's command selects that item; the command is
        // set before Add, so no item sits in the list without one.
        vm.ClickCommand = new DelegateCommand(()=>OnClickItem(vm));
        Debug.LogFormat("添加 "+vm.Name);

        ViewModelList.Add(vm);
    }

    ICommand _buyCommand;

    #region operation
    protected void OnClickItem(ItemViewModel vm)
    {
        // Clearing every Selected flag first leaves only the clicked item selected.
        foreach(var item in ViewModelList)
        {
            item.Selected = false;
        }

        vm.Selected = true;

        Id = vm.Id;
        PropName = vm.Name;
        Desc = vm.Desc;
        // Amount is the upper bound for the quantity in SetTotalAmount: an item under a quota is
        // capped at what remains of it, any other item at 99999.
        Amount = vm.QuotaType == ShopQuotaType.None ? 99999 : vm.BuyAmount;
        Sprite = vm.Sprite;

        // This must come before SetTotalAmount(1), or that call returns early and the quantity
        // keeps the previous item's value. SetTotalAmount(1) first computes TotalPrice with the
        // previous item's SinglePrice, and SetSinglePrice then recomputes it with the new price;
        // for example, quantity 1 at price 30 ends as TotalPrice 30.
        ShowRightDetail = true;
        // When Amount is 0, for a quota item with nothing left, the quantity becomes 0 rather than
        // 1, and TotalPrice becomes 0.
        SetTotalAmount(1);
        SetSinglePrice(vm.Price);
    }

    public virtual void OnClickBuy()
    {
        // 购买物品 id,count
        NetworkFactory.SendOperationEvent((OperationEventCode)3801,Id,Convert.ToInt32(TotalAmount));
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
    #endregion



    #region 计算
    /// <summary>
    /// Prices of 0 or below are shown and multiplied as 1; for example, a price of 0 with quantity
    /// 3 gives TotalPrice 3.
    /// </summary>
    private void SetSinglePrice(int v)
    {
        if (v <= 0)
        {
            v = 1;
        }
        SinglePrice = v.ToString();

        UpdateTotalPrice();
    }

    private void OnAddAmount()
    {
        // The "1" fallback is written straight to TotalAmount, so it takes effect even while the
        // detail panel is hidden, where SetTotalAmount then changes nothing.
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }
        // For example, "4" becomes 5, and SetTotalAmount then caps it at Amount.
        int amount = Convert.ToInt32(TotalAmount);
        amount = amount+1;
        SetTotalAmount(amount);
    }

    private void OnReduceAmount()
    {
        if (string.IsNullOrEmpty(TotalAmount))
        {
            TotalAmount = "1";
        }
        var amount = Convert.ToInt32(TotalAmount);
        // At quantity 1 the decrement gives 0, which SetTotalAmount raises back to 1, so this path
        // does not go below 1 unless Amount is 0.
        amount = amount-1;
        SetTotalAmount(amount);
    }

    /// <summary>
    /// The lower bound is applied before the upper one, so when Amount is 0 both apply and the
    /// result is 0. With Amount 3, a v of 5 gives 3 and a v of 0 gives 1; with Amount 0, any v
    /// gives 0.
    /// </summary>
    private void SetTotalAmount(int v)
    {
        if (!ShowRightDetail)
        {
            return;
        }
        if (v <= 0)
        {
            v = 1;
        }
        if (v >= Amount)
        {
            v = Amount;
        }

        TotalAmount = v.ToString();
        Debug.LogFormat("this.TotalAmount is {0},{1},{2}",v,Amount,TotalAmount);

        UpdateTotalPrice();
    }

    /// <summary>
    /// Both strings must parse as integers. Before any item is clicked they are null, and
    /// Convert.ToInt32 turns null into 0. The product is taken in long, so 99999 × 30000 fits.
    /// </summary>
    private void UpdateTotalPrice()
    {
        var show_num = Convert.ToInt32(TotalAmount);
        var single = Convert.ToInt32(SinglePrice);
        TotalPrice = (long)show_num * single;
    }

    // 购买数量改变
    public void OnAmountValueChanged(string v)
    {
        Debug.LogFormat("value changed to " + v);
        if(string.IsNullOrEmpty(v))
        {
            v = "1";
        }
        // Text that is no int, a lone minus sign or a number past the int range, is clamped too.
        if (!int.TryParse(v, out int n))
        {
            // For example, "12abc" fails to parse and becomes int.MaxValue, which SetTotalAmount
            // lowers to Amount, while "-" becomes 0, which is raised to 1.
            n = v.StartsWith("-") ? 0 : int.MaxValue;
        }
        SetTotalAmount(n);
    }
    #endregion

    #region ctor
    // 子类
    public class ItemViewModel : BindableObject
    {
        short _id;
        public short Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value);
            }
        }

        string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }
        string _desc;
        public string Desc
        {
            get
            {
                return _desc;
            }
            set
            {
                SetProperty(ref _desc, value);
            }
        }

        int _price;
        public int Price
        {
            get
            {
                return _price;
            }
            set
            {
                SetProperty(ref _price, value);
            }
        }
        /// <summary>
        /// Plain field with no change notification; only the list sort reads it, so changing it
        /// after the sort does not reorder the list.
        /// </summary>
        public byte Order;

        int _buyAmount;
        /// <summary>
        /// Remaining purchasable amount from the server; it becomes the detail panel's quantity cap
        /// when the item has a quota.
        /// </summary>
        public int BuyAmount
        {
            get
            {
                return _buyAmount;
            }
            set
            {
                SetProperty(ref _buyAmount, value);
            }
        }

        int _globalMax;
        public int GlobalMax // 全局限购
        {
            get
            {
                return _globalMax;
            }
            set
            {
                SetProperty(ref _globalMax, value);
            }
        }
        int _personalMax;
        public int PersonalMax // 个人限购
        {
            get
            {
                return _personalMax;
            }
            set
            {
                SetProperty(ref _personalMax, value);
            }
        }

        int _stock;
        public int Stock // 库存
        {
            get
            {
                return _stock;
            }
            set
            {
                SetProperty(ref _stock, value);
            }
        }

        int _freeAmount;
        public int FreeAmount // 赠送
        {
            get
            {
                return _freeAmount;
            }
            set
            {
                SetProperty(ref _freeAmount, value);
            }
        }

        bool _showBuyAmount;
        public bool ShowBuyAmount
        {
            get
            {
                return _showBuyAmount;
            }
            set
            {
                SetProperty(ref _showBuyAmount, value);
            }
        }

        bool _selected;
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                SetProperty(ref _selected, value);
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
        string _sprite;
        public string Sprite
        {
            get
            {
                return _sprite;
            }
            set
            {
                SetProperty(ref _sprite, value);
            }
        }

        string _currencyName;
        public string CurrencyName
        {
            get
            {
                return _currencyName;
            }
            set
            {
                SetProperty(ref _currencyName, value);
            }
        }

        bool _isUiReady;
        public bool IsUiReady
        {
            get
            {
                return _isUiReady;
            }
            set
            {
                SetProperty(ref _isUiReady, value);
            }
        }

        ShopQuotaType _quotaType;
        public ShopQuotaType QuotaType
        {
            get
            {
                return _quotaType;
            }
            set
            {
                SetProperty(ref _quotaType, value);
            }
        }

        int _quotaValue;
        public int QuotaValue
        {
            get
            {
                return _quotaValue;
            }
            set
            {
                SetProperty(ref _quotaValue, value);
            }
        }

        /// <summary>
        /// Id and Order are always copied. Every other field is filled only when the meta table has
        /// a PropObject with the contract's PropId; otherwise Name, Desc and Sprite stay null and
        /// Price stays 0, which SetSinglePrice shows as 1.
        /// </summary>
        public void Setup(ShopItemContract c)
        {
            var v = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == c.PropId);

            Id = c.ShopItemId;
            Order = c.Order;
            if (v!=null)
            {
                Name = v.Name;
                Desc = v.Desc;
                Price = c.Price;
                // CurrencyName is the enum member's name as text.
                CurrencyName = c.CurrencyType.ToString();
                Sprite = v.Icon;
                QuotaType = c.ShopQuotaType;
                QuotaValue = c.QuotaValue;

                BuyAmount = c.RemainAmount;
            }

            Debug.LogFormat("prop id is " +c.PropId);
        }
    }

    #endregion
}
