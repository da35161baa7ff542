/*
 * Fills the prop detail view from a PropObject meta row and shows it. The static Show writes
 * through Instance rather than through an instance of its own.
 */
using Hope.Common.Meta.Model;

/// <summary>A prop's detail: its name, description and icon.</summary>
public class 视图_道具静态详情 : BaseViewModel<视图_道具静态详情>
{
    private string _name;
    public string Name
    {
        get { return _name; }
        set { SetProperty(ref _name, value); }
    }

    private string _desc;
    public string Desc
    {
        get { return _desc; }
        set { SetProperty(ref _desc, value); }
    }

    private string _sprite;
    public string Sprite
    {
        get { return _sprite; }
        set { SetProperty(ref _sprite, value); }
    }

    /// <summary>
    /// A null prop throws at prop.Name before any property changes. The Icon string is passed to
    /// Sprite unchanged.
    /// </summary>
    public static void Show(PropObject prop)
    {
        Instance.Name = prop.Name;
        Instance.Desc = prop.Desc;
        Instance.Sprite = prop.Icon;
        Instance.View.Show(false);
    }
}
