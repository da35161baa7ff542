/*
 * Drives a currency shop panel: an item list and a right-hand detail area where a quantity is
 * picked and bought. While enabled it listens for network sub-events: the open event or ShowShop
 * sets ShopName and CurrencyType, asks for currency data and loads the view, and OnShowStart asks
 * for the item list. The list reply rebuilds ViewModelList sorted by Order and reselects the prop
 * last named by the select event. Clicking an item fills the detail fields and sets the quantity
 * to 1. Every quantity change passes through SetTotalAmount, which clamps to 1..Amount and
 * recomputes TotalPrice, and BuyCommand sends Id with that quantity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_静态货币商店 : BaseViewModel<视图_静态货币商店>
{

	private bool _showRightDetail;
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

	private bool _showOtherShopList;
	public bool ShowOtherShopList
	{
		get
		{
			return _showOtherShopList;
		}
		set
		{
			SetProperty(ref _showOtherShopList, value);
		}
	}

	void OnEnable()
	{
		// Each listener added here is removed in OnDisable with the same delegate, so these events
		// are handled only while the component is enabled.
		NetworkFactory.AddSubEventListener(SubEventCode.静态货币商店打开, On打开货币商店);
		NetworkFactory.AddSubEventListener(SubEventCode.静态货币商店_获取列表V2, On静态货币商店_获取列表V2);
		NetworkFactory.AddSubEventListener(SubEventCode.货币_变动, 货币_更新);
		NetworkFactory.AddSubEventListener(SubEventCode.静态货币商店_物品更新, On静态货币商店_物品更新V2);
		NetworkFactory.AddSubEventListener(SubEventCode.商店_选中目标道具, On选中道具);
	}

	/// <summary>
	/// Kept after the select event so that a list arriving later still selects this prop in
	/// On静态货币商店_获取列表V2; it keeps its value until the next select event.
	/// </summary>
	private int _selectTargetPropId;

	void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.静态货币商店打开, On打开货币商店);
		NetworkFactory.RemoveSubEventListener(SubEventCode.静态货币商店_获取列表V2, On静态货币商店_获取列表V2);
		NetworkFactory.RemoveSubEventListener(SubEventCode.货币_变动, 货币_更新);
		NetworkFactory.RemoveSubEventListener(SubEventCode.静态货币商店_物品更新, On静态货币商店_物品更新V2);
		NetworkFactory.RemoveSubEventListener(SubEventCode.商店_选中目标道具, On选中道具);
	}

	private void On选中道具(EventData response)
	{
		// Key 1 is the prop id and key 2 a city id.
		GameUtils.TryReadDic(response.Parameters, 1, out short propId);
		GameUtils.TryReadDic(response.Parameters, 2, out int cityId);
		_selectTargetPropId = propId;

		// Matches by PropId; when the list is not loaded yet nothing is selected here, and the
		// list handler does it later.
		var vm = ViewModelList.FirstOrDefault(p => p.PropId == propId);
		if (vm != null)
		{
			OnClickItem(vm);
		}
	}

	private void On打开货币商店(EventData response)
	{
		GameUtils.TryReadDic(response.Parameters, 1, out string shopName);
		GameUtils.TryReadDic(response.Parameters, 2, out CurrencyTypeCode currencyTypeCode);
		ShowOtherShopList = true;
		
		CurrencyType = currencyTypeCode;
		ShowShop(shopName, currencyTypeCode);
	}

	private void On静态货币商店_物品更新V2(EventData response)
	{
		GameUtils.TryReadDic(response.Parameters, 1, out int shopId);
		GameUtils.TryReadDic(response.Parameters, 2, out int amount);
		// Matched by shop item Id, unlike the select event's PropId. Only BuyAmount changes; the
		// detail panel's Amount cap is refreshed the next time the item is clicked.
		var vm = ViewModelList.FirstOrDefault(p => p.Id == shopId);
		if (vm != null)
		{
			vm.BuyAmount = amount;
		}
	}

	private void 货币_更新(EventData response)
	{
		CurrencyEntity entity = new CurrencyEntity();
		NetworkDataContract<CurrencyEntity>.Deserialize(response.Parameters, entity);
		// Reset first so a currency type with no case below shows 0 rather than the previous
		// value.
		CurrencyValue = 0;
		switch (CurrencyType)
		{
			case CurrencyTypeCode.元宝: CurrencyValue = entity.Crystal; break;
			case CurrencyTypeCode.银两: CurrencyValue = entity.Silver; break;
			case CurrencyTypeCode.体力: CurrencyValue = entity.Power; break;
			case CurrencyTypeCode.帮会贡献: CurrencyValue = entity.Contribution; break;
			case CurrencyTypeCode.阵营战积分: CurrencyValue = entity.FactionBattleScore; break;
			case CurrencyTypeCode.荣誉勋章: CurrencyValue = entity.ryxz; break;
		}
		Debug.LogFormat($"CurrencyValue is {CurrencyValue}");
	}


	/// <summary>
	/// Static entry point that works through Instance. Requesting currency data makes the 货币_变动
	/// reply fill CurrencyValue. When the view is already visible, OnShowStart is called here so
	/// the list for the new ShopName is requested.
	/// </summary>
	public static void ShowShop(string shopName, CurrencyTypeCode currencyTypeCode)
	{
		Instance.ShopName = shopName;
		Instance.CurrencyType = currencyTypeCode;
		
		NetworkFactory.SendOperationEvent(OperationEventCode.货币_获取数据);
		GraphNodeLoader.LoadNode("其他", "静态货币商店");
	
		if (Instance.View.IsVisible)
		{
			Instance.OnShowStart();
		}

	}
	
	private CurrencyTypeCode _currencyType;
	public CurrencyTypeCode CurrencyType
	{
		get
		{
			return _currencyType;
		}
		set
		{
			SetProperty(ref _currencyType, value);
		}
	}
	
	private long _currencyValue;
	public long CurrencyValue
	{
		get
		{
			return _currencyValue;
		}
		set
		{
			SetProperty(ref _currencyValue, value);
		}
	}
	
	private string _shopName;
	public string ShopName
	{
		get
		{
			return _shopName;
		}
		set
		{
			SetProperty(ref _shopName, value);
		}
	}
	
	private void On静态货币商店_获取列表V2(EventData response)
	{
		Debug.LogFormat("--------------On静态货币商店_获取列表");
		// Key 1 is a list of dictionaries, each deserialized into one ShopItemContract.
		GameUtils.TryReadDic(response.Parameters, 1, out IList shopItemlist);
		// Cleared first so rows of a previously shown shop do not stay.
		ViewModelList.Clear();
		foreach (Dictionary<byte, object> item in shopItemlist)
		{
			var c = new ShopItemContract();
			var m = new ItemViewModel();
			NetworkDataContract<ShopItemContract>.Deserialize(item, c);
			m.Setup(c);
			AddOne(m);
		}

		// Ascending by the byte Order copied from each contract.
		ViewModelList.Sort((x, y) =>
		{
			return x.Order.CompareTo(y.Order);
		});

		var vmx = ViewModelList.FirstOrDefault(p => p.PropId == _selectTargetPropId);
		if (vmx != null)
		{
			OnClickItem(vmx);
		}
	}

	protected override void OnStart()
	{
		// Commands are built once here and reused for every shop shown.
		AddAmountCommand = new DelegateCommand(OnAddAmount);
		ReduceAmountCommand = new DelegateCommand(OnReduceAmount);
		BuyCommand = new DelegateCommand(OnClickBuy);
	}

	protected override void OnShowStart()
	{
		// Hiding the detail also makes SetTotalAmount ignore quantity input until an item is
		// clicked.
		ShowRightDetail = false;
		NetworkFactory.SendOperationEvent(OperationEventCode.静态货币商店_获取列表V2, ShopName);
	}
	
	protected void AddOne(ItemViewModel vm)
	{
		vm.ClickCommand = new DelegateCommand(() =>
		{
			OnClickItem(vm);
		});
		Debug.LogFormat("添加 " + vm.Name);
		
		ViewModelList.Add(vm);
	}

	protected void OnClickItem(ItemViewModel vm)
	{
		foreach (var it in ViewModelList)
		{
			it.Selected = false;
		}

		vm.Selected = true;
		Id = vm.Id;
		PropName = vm.Name;
		Desc = vm.Desc;
		// Upper bound for the quantity clamp in SetTotalAmount: what remains of a quota, else 99999.
		Amount = vm.QuotaType == ShopQuotaType.None ? 99999 : vm.BuyAmount;
		Sprite = vm.Sprite;
		// Must be set before SetTotalAmount, which returns early while the detail is hidden and
		// would leave the old quantity.
		ShowRightDetail = true;
		SetTotalAmount(1);
		// Runs after SetTotalAmount, so the total from that call uses the previous SinglePrice;
		// this call recomputes it with the new price. On the first click SinglePrice is null,
		// which Convert.ToInt32 reads as 0.
		SetSinglePrice(vm.Price);
	}

	public virtual void OnClickBuy()
	{
		// Sends the shop item Id, not the PropId, with the quantity from TotalAmount.
		NetworkFactory.SendOperationEvent(OperationEventCode.商店_购买道具, Id, Convert.ToInt32(TotalAmount));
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

	private void SetSinglePrice(int v)
	{
		// A price of 0 or less is shown and multiplied as 1; for example, price 0 gives
		// SinglePrice "1".
		if (v <= 0)
		{
			v = 1;
		}

		SinglePrice = v.ToString();
		UpdateTotalPrice();
	}

	private void OnAddAmount()
	{
		if (string.IsNullOrEmpty(TotalAmount))
		{
			TotalAmount = "1";
		}

		// Example: "4" becomes 5, then SetTotalAmount caps it at Amount.
		int v = Convert.ToInt32(TotalAmount);
		v++;
		SetTotalAmount(v);
	}

	private void OnReduceAmount()
	{
		if (string.IsNullOrEmpty(TotalAmount))
		{
			TotalAmount = "1";
		}

		int v = Convert.ToInt32(TotalAmount);
		// Example: "1" becomes 0, which SetTotalAmount raises back to 1.
		v--;
		SetTotalAmount(v);
	}

	/// <summary>
	/// Clamps the quantity to 1..Amount and updates TotalPrice. The upper cap is applied last, so
	/// with Amount 0 every input ends as "0". Example with Amount 5: 7 gives 5, and -3 gives 1.
	/// </summary>
	private void SetTotalAmount(int v)
	{
		if (!ShowRightDetail)
			return;
		if (v <= 0)
		{
			v = 1;
		}

		if (v >= Amount)
		{
			v = Amount;
		}

		TotalAmount = v.ToString();
		Debug.LogFormat("this.TotalAmount is {0},{1},{2}", v, Amount, TotalAmount);
		UpdateTotalPrice();
	}

	private void UpdateTotalPrice()
	{
		// Both values are parsed back from the strings written by SetTotalAmount and
		// SetSinglePrice.
		int amount = Convert.ToInt32(TotalAmount);
		int price = Convert.ToInt32(SinglePrice);
		Debug.LogFormat("amount={0},price={1}", amount, price);
		// Multiplied in long, so a large quantity of a dear item does not overflow. Example: "3" × "50" = 150.
		TotalPrice = (long)amount * price;
	}

	/// <summary>
	/// Called with raw text from the quantity field. Empty text becomes 1. Text that is no int, a lone
	/// minus sign or a number past the int range, is clamped like any other quantity.
	/// </summary>
	public void OnAmountValueChanged(string v)
	{
		Debug.LogFormat("value changed to " + v);
		if (string.IsNullOrEmpty(v))
		{
			v = "1";
		}

		// Example with Amount 20: "abc" becomes int.MaxValue and then 20; "-" becomes 0 and then
		// 1; "-7" parses and is raised to 1.
		if (!int.TryParse(v, out int amount))
		{
			amount = v.StartsWith("-") ? 0 : int.MaxValue;
		}
		SetTotalAmount(amount);
	}
	
	/// <summary>
	/// Rows of the shop shown now, rebuilt on each list reply and searched by PropId or Id in the
	/// event handlers.
	/// </summary>
	public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

	/// <summary>
	/// One shop row, built by Setup from a ShopItemContract and the matching PropObject meta entry.
	/// </summary>
	public class ItemViewModel : BindableObject
	{
		private short _id;

		public void Setup(ShopItemContract c)
		{
			// If no PropObject has this PropId, only the ids, Order and ShowQuota are set; name,
			// price, quota and BuyAmount keep their defaults.
			var innerProp = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == c.PropId);
			PropId = c.PropId;
			Id = c.ShopItemId;
			Order = c.Order;
			if (innerProp != null)
			{
				Name = innerProp.Name;
				Desc = innerProp.Desc;
				Price = c.Price;
				CurrencyName = c.CurrencyType.ToString();
				Sprite = innerProp.Icon;
				QuotaType = c.ShopQuotaType;
				QuotaValue = c.QuotaValue;
				// Quantity left to buy; the 静态货币商店_物品更新 event overwrites it later.
				BuyAmount = c.RemainAmount;
			}

			// Taken from the contract even when the meta entry is missing.
			if (c.ShopQuotaType != ShopQuotaType.None)
			{
				ShowQuota = true;
			}
			else
			{
				ShowQuota = false;
			}
		}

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

		private string _name;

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

		private string _desc;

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

		public byte Order;

		private int _price;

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

		public int PropId;

		private int _buyAmount;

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

		private int _globalMax;

		public int GlobalMax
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

		private int _personalMax;

		public int PersonalMax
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

		private int _stock;

		public int Stock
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

		private int _freeAmount;

		public int FreeAmount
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

		private bool _showBuyAmount;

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

		private bool _selected;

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

		private ICommand _clickCommand;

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

		private string _sprite;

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

		private string _currencyName;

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

		private bool _isUiReady;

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

		private ShopQuotaType _quotaType;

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

		private int _quotaValue;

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

		private bool _showQuota;

		public bool ShowQuota
		{
			get
			{
				return _showQuota;
			}
			set
			{
				SetProperty(ref _showQuota, value);
			}
		}
	}

	private ICommand _addAmountCommand;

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

	private ICommand _reduceAmountCommand;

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
	/// Quantity as text, bound to the quantity field and written by SetTotalAmount and by the
	/// empty-text fallback in the add and reduce handlers.
	/// </summary>
	private string _totalAmount;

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

	private string _singlePrice;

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

	private long _totalPrice;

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
	/// Upper limit for the quantity, set by OnClickItem.
	/// </summary>
	private int _amount;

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
	/// Shop item id of the selected row, sent with a purchase.
	/// </summary>
	private short _id;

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

	private string _propName;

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

	private string _desc;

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

	private string _sprite;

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

	private ICommand _buyCommand;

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
}
