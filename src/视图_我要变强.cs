/*
 * Exposes one bound flag, ShowQQ, and sets it from the HUD player level each time the panel starts
 * showing.
 */
using Peppermint.DataBinding;

public class 视图_我要变强 : BaseViewModel<视图_我要变强>
{
    #region Boolean Binding
    //------------------------------------------------------------------------------------
    private bool _showQQ;
    public bool ShowQQ
    {
        get
        {
            return _showQQ;
        }

        set
        {
            SetProperty(ref _showQQ, value, "ShowQQ");
        }
    }
    //------------------------------------------------------------------------------------
    #endregion End of Boolean Binding

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        // Re-evaluated on every show, so a level change between openings takes effect: level 30
        // sets true, 29 sets false. It reads 视图_HUD.Instance, so that instance must exist when
        // this panel shows.
        if (视图_HUD.Instance.PlayerLevel >= 30)
        {
            ShowQQ = true;
        }
        else
        {
            ShowQQ = false;
        }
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
}
