/// <summary>The dock: the TapTap moments button and its unread badge.</summary>
public class 视图_Dock : BaseViewModel<视图_Dock>
{
    private bool _内嵌动态红点;
    public bool 内嵌动态红点
    {
        get { return _内嵌动态红点; }
        set { SetProperty(ref _内嵌动态红点, value); }
    }

    private string _内嵌动态数量;
    public string 内嵌动态数量
    {
        get { return _内嵌动态数量; }
        set { SetProperty(ref _内嵌动态数量, value); }
    }
}
