/*
 * Keeps a bindable list of achievement rows and a score in step with server sub-events, and turns
 * row button presses into server operations. While the component is enabled it listens for four
 * sub-events: a full list plus score that rebuilds ItemList, a single-item update that refreshes
 * one existing row in place, a deletion by Id, and a score-only update. Each time the panel starts
 * showing it requests the full list. Each rebuilt row gets three commands whose handlers either
 * send the row's Id to the server or only log it. Nothing here edits a row locally; rows change
 * only when one of those sub-events arrives.
 */
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class 视图_成就面板 : BaseViewModel<视图_成就面板>
{
    /// <summary>
    /// One bound achievement row. Its display fields are filled only through Setup, while the panel
    /// assigns the three commands separately when it builds the row.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// Row key used by the deletion handler to find the row, and sent as the argument of the
        /// check and receive operations.
        /// </summary>
        public int Id;
        /// <summary>
        /// Plain field without change notification. The single-item update handler matches rows on
        /// this value, not on Id.
        /// </summary>
        public AchievementType Type;

        private string _desc;
        private int _myAmount;
        private int _targetAmount;
        private Color _color;
        private bool _received;
        private bool _achieved;
        /// <summary>
        /// Copies a contract into the bound properties and derives Achieved and Color from the
        /// amounts, so it can be called again on an existing row to refresh it. Commands are not
        /// touched, so a refreshed row keeps its handlers. Example: MyAmount 7 and TargetAmount 10
        /// give Achieved false and red; 10 and 10, or 12 and 10, give Achieved true and green.
        /// </summary>
        public void Setup(AchievementItemContract c)
        {
            Id = c.Id;
            Desc = c.Desc;
            MyAmount = c.MyAmount;
            TargetAmount = c.TargetAmount;
            // The target counts as reached once the current amount equals or passes it; a target
            // of 0 counts as achieved for any non-negative amount.
            Achieved = MyAmount >= TargetAmount;
            // Red is set first and replaced by green only when achieved, so every Setup call
            // assigns Color one way or the other.
            Color = Color.red;
            if (Achieved)
            {
                Color = Color.green;
            }
            Received = c.IsReceived;
            // Assigned last and without notification; this is the value the single-item update
            // handler later compares against.
            Type = (AchievementType)c.Type;
        }


        #region Byte Binding
        //------------------------------------------------------------------------------------
        // Device可视化绑定代码，请勿删除，谢谢！
        //------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------
        /// "Created"
        /// Implementation of Property "Desc"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"Desc"添加标记来控制属性值的浏览
        /// </value>
        public string Desc
        {
            get
            {
                return _desc;
            }

            set
            {
                SetProperty(ref _desc, value, "Desc");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "MyAmount"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"MyAmount"添加标记来控制属性值的浏览
        /// </value>
        public int MyAmount
        {
            get
            {
                return _myAmount;
            }

            set
            {
                SetProperty(ref _myAmount, value, "MyAmount");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "TargetAmount"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"TargetAmount"添加标记来控制属性值的浏览
        /// </value>
        public int TargetAmount
        {
            get
            {
                return _targetAmount;
            }

            set
            {
                SetProperty(ref _targetAmount, value, "TargetAmount");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "Color"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"Color"添加标记来控制属性值的浏览
        /// </value>
        public Color Color
        {
            get
            {
                return _color;
            }

            set
            {
                SetProperty(ref _color, value, "Color");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "Received"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"Received"添加标记来控制属性值的浏览
        /// </value>
        public bool Received
        {
            get
            {
                return _received;
            }

            set
            {
                SetProperty(ref _received, value, "Received");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "Achieved"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"Achieved"添加标记来控制属性值的浏览
        /// </value>
        public bool Achieved
        {
            get
            {
                return _achieved;
            }

            set
            {
                SetProperty(ref _achieved, value, "Achieved");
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
        /// Implementation of Property "MoreCommand"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"MoreCommand"添加标记来控制属性值的浏览
        /// </value>
        private ICommand _moreCommand;
        /// <summary>
        /// Assigned by the panel when the row is built; its handler only logs the row Id.
        /// </summary>
        public ICommand MoreCommand
        {
            get
            {
                return _moreCommand;
            }

            set
            {
                SetProperty(ref _moreCommand, value, "MoreCommand");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "CheckCommand"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"CheckCommand"添加标记来控制属性值的浏览
        /// </value>
        private ICommand _checkCommand;
        /// <summary>
        /// Its handler sends the AchievementCheck operation with this row's Id.
        /// </summary>
        public ICommand CheckCommand
        {
            get
            {
                return _checkCommand;
            }

            set
            {
                SetProperty(ref _checkCommand, value, "CheckCommand");
            }
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// "Created"
        /// Implementation of Property "ReceiveCommand"
        /// </summary>
        /// <value xml:lang="zh">
        /// 请对属性"ReceiveCommand"添加标记来控制属性值的浏览
        /// </value>
        private ICommand _receiveCommand;
        /// <summary>
        /// Its handler sends the AchievementReceive operation with this row's Id; Received itself
        /// stays unchanged until a later Setup.
        /// </summary>
        public ICommand ReceiveCommand
        {
            get
            {
                return _receiveCommand;
            }

            set
            {
                SetProperty(ref _receiveCommand, value, "ReceiveCommand");
            }
        }
        //------------------------------------------------------------------------------------
        #endregion End of Byte Command
    }

    /// <summary>
    /// Rows shown by the panel. The full-list event clears and rebuilds them; the other handlers
    /// update a row in place or remove one.
    /// </summary>
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();

    private int _score;

    /// <summary>
    /// Registers the four sub-event handlers while the component is enabled. OnDisable removes the
    /// same four, and the two lists must stay paired so that no handler is left registered after
    /// the component is disabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.RecentAchievements, On成就_最近成就);
        NetworkFactory.AddSubEventListener(SubEventCode.AchievementDelete, On成就_删除);
        NetworkFactory.AddSubEventListener(SubEventCode.AchievementAdded, On成就_添加);
        NetworkFactory.AddSubEventListener(SubEventCode.AchievementScore, On成就_更新积分);
    }

    /// <summary>
    /// Replaces Score with parameter 1 of the event without touching the rows.
    /// </summary>
    private void On成就_更新积分(ExitGames.Client.Photon.EventData response)
    {
        // The read's result is not checked, so Score takes whatever value the out parameter holds
        // after the call.
        GameUtils.TryReadDic(response.Parameters, 1, out int score);
        Score = score;
    }

    /// <summary>
    /// Mirror of OnEnable; each removal uses the same code and handler that was added.
    /// </summary>
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.RecentAchievements, On成就_最近成就);
        NetworkFactory.RemoveSubEventListener(SubEventCode.AchievementDelete, On成就_删除);
        NetworkFactory.RemoveSubEventListener(SubEventCode.AchievementAdded, On成就_添加);
        NetworkFactory.RemoveSubEventListener(SubEventCode.AchievementScore, On成就_更新积分);
    }

    /// <summary>
    /// Builds a contract from parameters 1 to 6 and applies it to an existing row; it never adds a
    /// row to ItemList.
    /// </summary>
    private void On成就_添加(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int id);
        GameUtils.TryReadDic(response.Parameters, 2, out string desc);
        GameUtils.TryReadDic(response.Parameters, 3, out int MyAmount);
        GameUtils.TryReadDic(response.Parameters, 4, out int TargetAmount);
        GameUtils.TryReadDic(response.Parameters, 5, out bool IsReceived);
        GameUtils.TryReadDic(response.Parameters, 6, out byte Type);

        AchievementItemContract c = new AchievementItemContract()
        {
            Id = id,
            Desc = desc,
            MyAmount = MyAmount,
            TargetAmount = TargetAmount,
            IsReceived = IsReceived,
            Type = Type
        };
        // Finds the first row whose Type equals the event's type byte and runs Setup on it, which
        // also overwrites that row's Id. If no row has that Type, the event is dropped. Example: a
        // row with Type 2 and Id 5 that receives an event with type 2 and id 9 ends up with Id 9.
        ItemList.FirstOrDefault(p => (int)p.Type == c.Type)?.Setup(c);
    }

    /// <summary>
    /// Removes the first row whose Id matches parameter 1; an unknown Id leaves the list unchanged.
    /// </summary>
    private void On成就_删除(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out int id);
        ItemViewModel vm = ItemList.FirstOrDefault(p => p.Id == id);
        if (vm != null)
        {
            ItemList.Remove(vm);
        }
    }

    /// <summary>
    /// Full refresh. Parameter 1 holds the item list as byte-keyed dictionaries, and parameter 2
    /// holds the score.
    /// </summary>
    private void On成就_最近成就(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out IList list);

        GameUtils.TryReadDic(response.Parameters, 2, out int score);
        Score = score;
        Debug.LogFormat("------------ On成就_最近成就 {0},{1}", list.Count, score);
        // Old rows are discarded before rebuilding, so an empty list leaves the panel with no rows
        // and repeated events never duplicate rows.
        ItemList.Clear();
        foreach (Dictionary<byte, object> o in list)
        {
            AchievementItemContract c = new AchievementItemContract();
            NetworkDataContract<AchievementItemContract>.Deserialize(o, c);
            ItemViewModel vm = new ItemViewModel();
            // vm is declared inside the loop, so each lambda captures its own row, and a press
            // passes that row rather than the last one built.
            vm.CheckCommand = new DelegateCommand(() => { OnClickCheckCommand(vm); });
            vm.MoreCommand = new DelegateCommand(() => { OnMoreCommand(vm); });
            vm.ReceiveCommand = new DelegateCommand(() => { OnReceiveCommand(vm); });
            // Commands are attached before Setup and Add, so the row is complete by the time it
            // appears in ItemList.
            vm.Setup(c);
            ItemList.Add(vm);
        }
    }

    /// <summary>
    /// Sends AchievementReceive with the row Id. The row itself changes only when a later event
    /// runs Setup on it.
    /// </summary>
    private void OnReceiveCommand(ItemViewModel vm)
    {
        Debug.LogFormat("OnReceiveCommand " + vm.Id);
        NetworkFactory.SendOperationEvent(OperationEventCode.AchievementReceive, vm.Id);
    }

    /// <summary>
    /// Only logs; no server call is made.
    /// </summary>
    private void OnMoreCommand(ItemViewModel vm)
    {
        Debug.LogFormat("OnMoreCommand " + vm.Id);
    }

    /// <summary>
    /// Logs the row Id, then sends AchievementCheck with it.
    /// </summary>
    private void OnClickCheckCommand(ItemViewModel vm)
    {
        Debug.LogFormat("OnClickCheckCommand " + vm.Id);
        NetworkFactory.SendOperationEvent(OperationEventCode.AchievementCheck, vm.Id);
    }

    protected override void OnStart()
    {
    }

    /// <summary>
    /// Requests the recent achievement list on every show. The rebuild happens in On成就_最近成就 when
    /// that sub-event arrives, which needs the listener added in OnEnable.
    /// </summary>
    protected override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.RecentAchievements);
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

    #region Int32 Binding

    //------------------------------------------------------------------------------------
    /// <summary>
    /// "Created"
    /// Implementation of Property "Score"
    /// </summary>
    /// <value xml:lang="zh">
    /// 请对属性"Score"添加标记来控制属性值的浏览
    /// </value>
    public int Score
    {
        // Written by both the full-list handler and the score-only handler, so whichever event
        // arrives last sets the value.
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
}
#endregion End of Int32 Binding
