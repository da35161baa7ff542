/*
 * Shows the gift prompt: Show sets both bound texts first, then shows the view, so the view opens
 * with the new title and content.
 */
namespace Components.CommonUi.Scripts
{
    /// <summary>The gift prompt: a title and what the player got.</summary>
    public class 视图_礼物提示框 : BaseViewModel<视图_礼物提示框>
    {
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private string _content;
        public string Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }

        public void Show(string title, string content)
        {
            Title = title;
            Content = content;
            View.Show(false);
        }
    }
}
