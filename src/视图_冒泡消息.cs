/// <summary>The bubble message that pops up over the screen.</summary>
public class 视图_冒泡消息 : BaseViewModel<视图_冒泡消息>
{
    private string _message;
    public string Message
    {
        get { return _message; }
        set { SetProperty(ref _message, value); }
    }

    public static void ShowMessage(string message)
    {
        Instance.Message = message;
        Instance.View.Show(false);
    }
}
