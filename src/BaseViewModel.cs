using Doozy.Engine.UI;
using Peppermint.DataBinding;

/// <summary>
/// What every screen's view model shares: its UIView, the battle's AfterBattle call, and the view's
/// show and hide events turned into overridable steps.
/// </summary>
public abstract class BaseViewModel : BindableMonoBehaviour
{
    public UIView View { get; private set; }

    /// <summary>Called when a battle ends, on the views that were showing when it began.</summary>
    protected virtual void AfterBattle()
    {
    }

    internal void RunAfterBattle()
    {
        AfterBattle();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShowStart()
    {
    }

    protected virtual void OnShowFinished()
    {
    }

    protected virtual void OnHideStart()
    {
    }

    protected virtual void OnHideFinished()
    {
    }

    /// <summary>Hooks the UIView on this GameObject, so the scene adds the view before its view model.</summary>
    protected void HookView()
    {
        View = GetComponent<UIView>();
        if (View == null) return;
        View.ShowStarted += OnShowStart;
        View.ShowFinished += OnShowFinished;
        View.HideStarted += OnHideStart;
        View.HideFinished += OnHideFinished;
    }
}

/// <summary>
/// A screen's view model: the one instance of its class, registered with the bindings under its class name.
/// </summary>
public abstract class BaseViewModel<T> : BaseViewModel where T : BaseViewModel<T>
{
    public static T Instance { get; private set; }

    private void Awake()
    {
        Instance = (T)this;
        BindingHelper.AddSource(typeof(T).Name, this);
        HookView();
    }

    private void Start()
    {
        OnStart();
    }

    private void OnDestroy()
    {
        BindingHelper.RemoveSource(this);
    }
}
