/// <summary>The toast: a short message over the screen.</summary>
public class ToastManager : BaseViewModel<ToastManager>
{
    private string _message;
    public string Message
    {
        get { return _message; }
        set { SetProperty(ref _message, value); }
    }

    public void ShowToast(string message)
    {
        Message = message;
        View.Show(false);
    }
}
