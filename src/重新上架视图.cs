/*
 * Opening the page shows the view and asks the server for the player's listings; the reply arrives
 * as a sub-event and rebuilds ViewModelList. Clicking a listing makes it the only selected item
 * and copies it into RightDetailViewModel. Its Id, together with SellAmount and SellPrice, is what
 * ReSellToMarket and RetrieveFromMarket send. Their replies hide the view or drop the retrieved
 * listing from the list.
 */
using Doozy.Engine.UI;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lists the player's items on sale in the market. Awake stores the last awoken instance in
/// Instance, and Start registers it as the binding source "ListSellerOnSaleItemsViewModel" until
/// OnDestroy removes it.
/// </summary>
public class 重新上架视图 : BindableMonoBehaviour
{
    /// <summary>
    /// Mirrors the clicked listing for the detail panel; Id stays ObjectId.Empty until an item is
    /// clicked.
    /// </summary>
    public class DetailViewModel : BindableObject
    {
        string _name;
        public string Name { get { return _name; } set { SetProperty(ref _name, value); } }

        string _desc;
        public string Desc { get { return _desc; } set { SetProperty(ref _desc, value); } }

        ICommand _buyCommand;
        public ICommand BuyCommand
        { get { return _buyCommand; } set { SetProperty(ref _buyCommand, value); } }

        string _sprite;
        public string Sprite { get { return _sprite; } set { SetProperty(ref _sprite, value); } }

        public ObjectId Id = ObjectId.Empty;
    }

    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// Market listing id, taken from key 1 of the server entry; PropId comes from key 4, and
        /// Meta is the prop definition matched by key 2.
        /// </summary>
        public ObjectId Id;
        public ObjectId PropId;
        public PropObject Meta;
        public ItemViewModel(ObjectId id)
        {
            Id = id;
        }

        string _name;
        public string Name { get { return _name; } set { SetProperty(ref _name, value); } }
        string _desc;
        public string Desc { get { return _desc; } set { SetProperty(ref _desc, value); } }
        int _amount;
        public int Amount { get { return _amount; } set { SetProperty(ref _amount, value); } }
        bool _selected;
        public bool Selected
        { get { return _selected; } set { SetProperty(ref _selected, value); } }

        ICommand _clickCommand;
        public ICommand ClickCommand
        { get { return _clickCommand; } set { SetProperty(ref _clickCommand, value); } }


        string _sprite;

        //图标名称
        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }
    }
    public static 重新上架视图 Instance;
    public Doozy.Engine.UI.UIView _View;
    public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();
    public DetailViewModel RightDetailViewModel { get; set; } = new DetailViewModel();

    bool _showRightDetail;
    public bool ShowRightDetail
    {
        get { return _showRightDetail; }
        set { SetProperty(ref _showRightDetail, value); }
    }
    /// <summary>
    /// Prefilled with the clicked item's Amount and sent, together with SellPrice, in the resell
    /// request.
    /// </summary>
    int _sellAmount;
    public int SellAmount
    {
        get { return _sellAmount; }
        set { SetProperty(ref _sellAmount, value); }
    }
    int _sellPrice;
    public int SellPrice
    {
        get { return _sellPrice; }
        set { SetProperty(ref _sellPrice, value); }
    }
    void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        //绑定命名和当前脚本关联
        BindingHelper.AddSource("ListSellerOnSaleItemsViewModel", this);
    }

    void OnDestroy()
    {
        BindingHelper.RemoveSource(this);
    }

    /// <summary>
    /// The list is not built here; it is filled when the ListSellerOnSaleItems reply comes back.
    /// </summary>
    public void 打开重新上架页面()
    {
        _View.Show(false);
        NetworkFactory.SendOperationEvent(OperationEventCode.ListSellerOnSaleItems);
    }
    /// <summary>
    /// The command captures vm, so each button selects its own item.
    /// </summary>
    protected void AddOne(ItemViewModel vm)
    {
        vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
        ViewModelList.Add(vm);
    }
    /// <summary>
    /// All items are deselected first so that exactly one stays selected. vm.Meta is read in the
    /// log line, so the item must have Meta set.
    /// </summary>
    protected void OnClickItem(ItemViewModel vm)
    {
        foreach (var item in ViewModelList)
        {
            item.Selected = false;
        }
        vm.Selected = true;
        RightDetailViewModel.Id = vm.Id;
        RightDetailViewModel.Name = vm.Name;
        RightDetailViewModel.Desc = vm.Desc;
        RightDetailViewModel.Sprite = vm.Sprite;
        ShowRightDetail = true;
        SellAmount = vm.Amount;
        Debug.LogFormat("you click at {0},{1}", vm.Meta.Id, vm.Meta.Name);
    }
    /// <summary>
    /// Each listener added here is removed with the same handler in OnDisable.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.ListSellerOnSaleItems, OnListSellerOnSaleItems);
        NetworkFactory.AddSubEventListener(SubEventCode.ReSellToMarket, OnReSellToMarket);
        NetworkFactory.AddSubEventListener(SubEventCode.RetrieveFromMarket, OnRetrieveFromMarket);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.ListSellerOnSaleItems, OnListSellerOnSaleItems);
        NetworkFactory.RemoveSubEventListener(SubEventCode.ReSellToMarket, OnReSellToMarket);
        NetworkFactory.RemoveSubEventListener(SubEventCode.RetrieveFromMarket, OnRetrieveFromMarket);
    }

    void OnListSellerOnSaleItems(EventData response)
    {
        OnListResponse(new Components.Responses.ListSellerOnSaleItemsResponse(response.Parameters));
    }

    void OnReSellToMarket(EventData response)
    {
        OnSellResponse(new Components.Responses.ReSellToMarketResponse(response.Parameters));
    }

    void OnRetrieveFromMarket(EventData response)
    {
        OnRetrieveResponse(new Components.Responses.RetrieveFromMarketResponse(response.Parameters));
    }
    /// <summary>
    /// Replaces the whole list. Each entry is a dictionary keyed by byte: 1 is the market id, 2 the
    /// prop meta id, 3 the amount and 4 the prop id. The casts throw if a value has a different
    /// type.
    /// </summary>
    public void OnListResponse(Components.Responses.ListSellerOnSaleItemsResponse response)
    {
        Debug.LogFormat("OnListResponse " + response.ItemList.Count);
        ViewModelList.Clear();
        foreach (var item in response.ItemList.ToList())
        {
            ObjectId marketId = (ObjectId)item[(byte)1];
            int metaId = (int)item[(byte)2];
            int amount = (int)item[(byte)3];
            ObjectId propId = (ObjectId)item[(byte)4];
            ItemViewModel vm = new ItemViewModel(marketId) { Amount = amount };

            // metaId must exist in the prop table, because meta is used on the next line without a
            // null check.
            PropObject meta = MetaTable<PropObject>.ItemList.FirstOrDefault(p => p.Id == metaId);
            vm.Sprite = meta.Icon;
            vm.Meta = meta;
            vm.Name = meta.Name;
            vm.Desc = meta.Desc;
            vm.PropId = propId;
            vm.ClickCommand = new DelegateCommand(() => { OnClickItem(vm); });
            ViewModelList.Add(vm);
        }
    }

    /// <summary>
    /// The reply is not inspected; receiving it is enough to close the view.
    /// </summary>
    public void OnSellResponse(Components.Responses.ReSellToMarketResponse response)
    {
        _View.Hide(true);
    }
    /// <summary>
    /// Removes the listing whose market id matches the reply. An unknown id leaves the list
    /// unchanged, and the detail panel is hidden in both cases.
    /// </summary>
    public void OnRetrieveResponse(Components.Responses.RetrieveFromMarketResponse response)
    {
        var vm = ViewModelList.FirstOrDefault(p => p.Id == response.Id);
        if (vm != null)
        {
            ViewModelList.Remove(vm);
        }
        ShowRightDetail = false;
    }
    /// <summary>
    /// Sends the selected listing id with SellAmount and SellPrice; if nothing has been clicked,
    /// the Id sent is ObjectId.Empty.
    /// </summary>
    public virtual void ReSellToMarket()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.ReSellToMarket, RightDetailViewModel.Id, SellAmount, SellPrice);
    }

    /// <summary>
    /// Asks the server to take the selected listing off the market; OnRetrieveResponse removes it
    /// from the list when the reply arrives.
    /// </summary>
    public void RetrieveFromMarket()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.RetrieveFromMarket, RightDetailViewModel.Id);
    }
}
