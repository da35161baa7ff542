/// <summary>
/// The voice message panel: holding the talk button records, releasing it stops, and the panel shows
/// the recording (its file, id and recognised text) or why it failed.
/// </summary>
public class 视图_语音消息 : BaseViewModel<视图_语音消息>
{
    private string _filePath;
    public string FilePath
    {
        get { return _filePath; }
        set { SetProperty(ref _filePath, value); }
    }

    private string _fileId;
    public string FileId
    {
        get { return _fileId; }
        set { SetProperty(ref _fileId, value); }
    }

    private string _text;
    public string Text
    {
        get { return _text; }
        set { SetProperty(ref _text, value); }
    }

    private string _message;
    public string Message
    {
        get { return _message; }
        set { SetProperty(ref _message, value); }
    }

    public static void 录音完成(string filePath, string fileid, string result)
    {
        Instance.FilePath = filePath;
        Instance.FileId = fileid;
        Instance.Text = result;
        Instance.Message = null;
    }

    public static void 录音失败(string message)
    {
        Instance.Message = message;
    }

    /// <summary>The talk button is pressed.</summary>
    public void 按下说话()
    {
        VoiceManager.开始流式录音();
    }

    /// <summary>The talk button is released.</summary>
    public void 松开说话()
    {
        VoiceManager.停止流式录音();
    }
}
