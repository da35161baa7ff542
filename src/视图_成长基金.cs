/*
 * Shows the growth fund entries sent by the server as a bindable list and sends buy and collect
 * operations. Each time the panel starts showing it requests the list. While the component is
 * enabled, the Welfare_GrowthFund_All sub-event clears ItemList and rebuilds one row per entry,
 * giving each row a buy command bound to that row. Buying or collecting only sends an operation
 * and changes no row locally, so the display changes only when the list event arrives again.
 */
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class 视图_成长基金 : BaseViewModel<视图_成长基金>
{
    /// <summary>
    /// Rows for the panel; On福利_成长基金_全部信息 replaces them all at once.
    /// </summary>
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();

    /// <summary>
    /// The listener lives only while the component is enabled; OnDisable removes the same handler.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.Welfare_GrowthFund_All, On福利_成长基金_全部信息);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.Welfare_GrowthFund_All, On福利_成长基金_全部信息);
    }

    /// <summary>
    /// Rebuilds the rows from parameter 1, a list whose elements are byte-keyed dictionaries, each
    /// deserialized into a FundItemContract.
    /// </summary>
    private void On福利_成长基金_全部信息(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);
        Debug.LogFormat("------------ On福利_成长基金_全部信息 {0}", list.Count);
        // Clearing first means an empty list leaves no rows, and repeated events never duplicate
        // rows.
        ItemList.Clear();
        foreach (Dictionary<byte,object> o in list)
        {
            FundItemContract c = new FundItemContract();
            NetworkDataContract<FundItemContract>.Deserialize(o, c);
            ItemViewModel vm = new ItemViewModel();
            // vm is declared inside the loop, so each command captures its own row and sends that
            // row's Id.
            vm.BuyCommand = new DelegateCommand(()=> { OnBuyCommand(vm); });
            // Setup only fills display fields, so it leaves the command assigned just above
            // untouched.
            vm.Setup(c);
            ItemList.Add(vm);
        }
    }

    /// <summary>
    /// Sends Welfare_Fund_Buy with the byte Id of the pressed row.
    /// </summary>
    private void OnBuyCommand(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Welfare_Fund_Buy, vm.Id);
    }

    /// <summary>
    /// Public entry point for a button. It sends Welfare_Fund_Receive with no argument, independent
    /// of any row.
    /// </summary>
    public void 一键领取收益()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Welfare_Fund_Receive);
    }

    protected override void OnStart()
    {
    }

    /// <summary>
    /// Requests Welfare_Fund_List on every show; rows appear once the list sub-event is handled.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Welfare_Fund_List);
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
    /// One fund row. Its bound values come only from Setup, and the panel assigns BuyCommand.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// Byte key of the fund, sent with the buy operation; a plain field without change
        /// notification.
        /// </summary>
        public byte Id;

        private string _fundName;
        private int _price;
        private int _monthRate;
        private int _dayReturn;
        private int _monthReturn;
        private int _remainAmount;
        private int _pendingAmount;
        private int _profit;
        /// <summary>
        /// Copies the contract into the bound properties, showing MonthReturn net of the price
        /// rather than as received.
        /// </summary>
        public void Setup(FundItemContract c)
        {
            Id = c.Id;
            Price = c.Price;
            MonthRate = c.MonthRate;
            DayReturn = c.DayReturn;
            // Stored as the contract's MonthReturn minus Price. Example: MonthReturn 1500 and
            // Price 1000 give 500; if MonthReturn is below Price, the result is negative.
            MonthReturn = c.MonthReturn - c.Price;
            RemainAmount = c.RemainAmount;
            PendingAmount = c.PendingAmount;
            Profit = c.Profit;
            // FundName is taken from the contract's Name field.
            FundName = c.Name;
        }

        #region Byte Binding
        //------------------------------------------------------------------------------------
        // Device可视化绑定代码，请勿删除，谢谢！
        //------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------
        /// "Created"
        /// Implementation of Property "FundName"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"FundName"添加标记来控制属性值的浏览
        /// </value>
        public string FundName
        {
            get
            {
                return _fundName;
            }

            set
            {
                SetProperty(ref _fundName, value, "FundName");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "Price"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"Price"添加标记来控制属性值的浏览
        /// </value>
        public int Price
        {
            get
            {
                return _price;
            }

            set
            {
                SetProperty(ref _price, value, "Price");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "MonthRate"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"MonthRate"添加标记来控制属性值的浏览
        /// </value>
        public int MonthRate
        {
            get
            {
                return _monthRate;
            }

            set
            {
                SetProperty(ref _monthRate, value, "MonthRate");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "DayReturn"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"DayReturn"添加标记来控制属性值的浏览
        /// </value>
        public int DayReturn
        {
            get
            {
                return _dayReturn;
            }

            set
            {
                SetProperty(ref _dayReturn, value, "DayReturn");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "MonthReturn"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"MonthReturn"添加标记来控制属性值的浏览
        /// </value>
        public int MonthReturn
        {
            get
            {
                return _monthReturn;
            }

            set
            {
                SetProperty(ref _monthReturn, value, "MonthReturn");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "RemainAmount"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"RemainAmount"添加标记来控制属性值的浏览
        /// </value>
        public int RemainAmount
        {
            get
            {
                return _remainAmount;
            }

            set
            {
                SetProperty(ref _remainAmount, value, "RemainAmount");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "PendingAmount"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"PendingAmount"添加标记来控制属性值的浏览
        /// </value>
        public int PendingAmount
        {
            get
            {
                return _pendingAmount;
            }

            set
            {
                SetProperty(ref _pendingAmount, value, "PendingAmount");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "Profit"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"Profit"添加标记来控制属性值的浏览
        /// </value>
        public int Profit
        {
            get
            {
                return _profit;
            }

            set
            {
                SetProperty(ref _profit, value, "Profit");
            }
        }
        //------------------------------------------------------------------------------------
        #endregion End of Byte Binding

        #region Byte Command
        //------------------------------------------------------------------------------------
        // Device可视化命令绑定代码，请勿删除，谢谢！
        //------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "BuyCommand"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"BuyCommand"添加标记来控制属性值的浏览
        /// </value>
        private ICommand _buyCommand;
        /// <summary>
        /// Set in the list handler before Setup; it sends the buy operation for this row.
        /// </summary>
        public ICommand BuyCommand
        {
            get
            {
                return _buyCommand;
            }

            set
            {
                SetProperty(ref _buyCommand, value, "BuyCommand");
            }
        }
        //------------------------------------------------------------------------------------
        #endregion End of Byte Command
    }
}
