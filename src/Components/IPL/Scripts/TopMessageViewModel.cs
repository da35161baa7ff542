/*
 * Sets the bound message on the single instance and shows its view; Show needs that instance to
 * exist, which HostScene provides.
 */
namespace Components.IPL.Scripts
{
    /// <summary>The message bar at the top of the screen.</summary>
    public class TopMessageViewModel : BaseViewModel<TopMessageViewModel>
    {
        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public static void Show(string message)
        {
            Instance.Message = message;
            Instance.View.Show(false);
        }
    }
}
