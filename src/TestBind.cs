/*
 * Acts as a sample binding source: it registers itself under its runtime type name, fills two
 * string properties and adds one MmoItemViewModel to an observable list for bound views to show.
 */
using Assets.Scripts.视图;
using Newtonsoft.Json;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.Networking;

public class TestBind : BindableMonoBehaviour
{
    string _playerName;
    string _modelName;
    void Start()
    {
        BindingHelper.AddSource(GetType().Name, this);
        PlayerName = "aaa";
        ModelName = "东方剑客";
        MmoItemViewModel mmoItemViewModel = new MmoItemViewModel(1, 1) { MmoTitle = "斧头帮帮主", ShowName = true, TeleportPosition = new Vector3(3, -2, 50) };
        ViewModelList.Add(mmoItemViewModel);
    }

    void OnDestroy()
    {
        // Pairs with the AddSource call in Start, so the helper no longer holds this object.
        BindingHelper.RemoveSource(this);
    }


    public string PlayerName
    {
        get { return _playerName; }
        set
        {
            // SetProperty writes the value through the ref field so that bindings see the change.
            SetProperty(ref _playerName, value);
        }
    }
    public string ModelName
    {
        get { return _modelName; }
        set
        {
            SetProperty(ref _modelName, value);
        }
    }

    public ObservableList<MmoItemViewModel> ViewModelList { get; set; } = new ObservableList<MmoItemViewModel>();
}
