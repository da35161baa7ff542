/*
 * Holds two bindable spell names and two sprite strings, paired by the suffixes 1 and 2. Nothing
 * in this class assigns them, and every lifecycle hook is empty, so the values come from other
 * code writing these properties through their SetProperty setters.
 */
using Peppermint.DataBinding;

public class 视图_战斗_手动指令 : BaseViewModel<视图_战斗_手动指令>
{
    #region String Binding
    //------------------------------------------------------------------------------------
    private string _spellName1;
    public string SpellName1
    {
        get
        {
            return _spellName1;
        }

        set
        {
            SetProperty(ref _spellName1, value, "SpellName1");
        }
    }
    //------------------------------------------------------------------------------------
    private string _spellName2;
    public string SpellName2
    {
        get
        {
            return _spellName2;
        }

        set
        {
            SetProperty(ref _spellName2, value, "SpellName2");
        }
    }
    //------------------------------------------------------------------------------------
    private string _spellSprite1;
    public string SpellSprite1
    {
        get
        {
            return _spellSprite1;
        }

        set
        {
            SetProperty(ref _spellSprite1, value, "SpellSprite1");
        }
    }
    //------------------------------------------------------------------------------------
    private string _spellSprite2;
    public string SpellSprite2
    {
        get
        {
            return _spellSprite2;
        }

        set
        {
            SetProperty(ref _spellSprite2, value, "SpellSprite2");
        }
    }
    //------------------------------------------------------------------------------------
    #endregion End of String Binding

    protected override void OnStart()
    {

    }

    /// <summary>
    /// Showing the panel does not reset the four strings, so values from a previous showing remain
    /// until something replaces them.
    /// </summary>
    protected override void OnShowStart()
    {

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
