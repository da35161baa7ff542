/*
 * Records speech with streaming recognition through the voice SDK and passes the results to
 * 视图_语音消息. Start subscribes the completion and progress callbacks, initializes the context and
 * applies an auth buffer, and Update polls the SDK every frame. 开始流式录音 and 停止流式录音 are static and
 * use the SDK context directly, so they rely on Start having completed initialization.
 * OnStreamingRecComplete turns result codes into either a finished recording or a failure message.
 */
using Newtonsoft.Json;
using System;
using TencentMobileGaming;
using UnityEngine;
using MongoDB.Bson;

public class VoiceManager : MonoBehaviour
{
    public static VoiceManager Instance;

    private void Awake()
    {
        Instance = this;
    }
    //语言模块相关
    void Start()
    {
        // Handlers are attached before Init, so no callback is missed once the SDK starts.
        ITMGContext.GetInstance().GetPttCtrl().OnStreamingSpeechComplete += OnStreamingRecComplete;
        ITMGContext.GetInstance().GetPttCtrl().OnStreamingSpeechisRunning += OnStreamingRecisRunning;

        long openId = 10001;
        string appId = "0000000000";
        string AppKey = "YOUR_APP_KEY";
        int inits = ITMGContext.GetInstance().Init(appId, openId.ToString());
        // On failure Start returns early, so no auth buffer is applied and later recordings run
        // without one.
        if (inits != (int)QAVError.OK)
        {
            Debug.Log("SDK初始化失败:" + inits);
            return;
        }
        Debug.LogFormat("***语音服务初始化成功***");
        ITMGContext.GetInstance().GetPttCtrl().ApplyPTTAuthbuffer(GetAuthBuffer(appId, "长坂坡世界频道", openId.ToString(), AppKey));
    }
    /// <summary>
    /// 生成 AuthBuffer
    ///建议这部分生成逻辑在您业务服务器上完成，然后将生成的AuthBuffer返回给您的客户端
    ///服务器提供的AUTHKEY信息更加安全。请勿直接将全局鉴权密钥保存在客户端代码中
    ///防止反编译、反汇编
    /// </summary>

    public static byte[] GetAuthBuffer(string AppID, string RoomID, string OpenId, string AuthKey)
    {
        // int.Parse throws a FormatException if AppID is not numeric.
        return QAVAuthBuffer.GenAuthBuffer(int.Parse(AppID), RoomID, OpenId, AuthKey);

    }
    /// <summary>
    /// Shared counter for recording file names; it restarts at 0 on every launch, so names repeat
    /// across sessions.
    /// </summary>
    static int sUid = 0;

    void Update()
    {
        QAVNative.QAVSDK_Poll();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log(string.Format("-----------OnApplicationPause {0}", pauseStatus));
    }
    public static void 开始流式录音()
    {
        Debug.Log("开始流式录制");
        string language = "cmn-Hans-CN";
        // Post-increment: the first call writes 0.silk and the next writes 1.silk.
        string path = Application.persistentDataPath + string.Format("/{0}.silk", sUid++);
        int state = ITMGContext.GetInstance().GetPttCtrl().StartRecordingWithStreamingRecognition(path, language);
        if (state != 0)
        {
            // A non-zero start state is passed on as code -1, so the view receives the -1 branch's
            // message.
            OnStreamingRecComplete(-1, "", "", "");
        }
    }
    public static void 停止流式录音()
    {
        ITMGContext.GetInstance().GetPttCtrl().StopRecording();
    }
    public static void OnStreamingRecComplete(int code, string fileid, string filePath, string result)
    {
        // Only the listed codes get their own messages; every other code falls through to the
        // generic message, which includes the code.
        if (code == (int)QAVError.OK)
        {
            Debug.LogFormat("filePath:" + filePath);
            Debug.LogFormat("fileid:" + fileid);
            Debug.LogFormat("result:" + result);
            Debug.LogFormat("录制完成");
            视图_语音消息.录音完成(filePath, fileid, result);
        }
        else if (code == -1)
        {
            视图_语音消息.录音失败("录制失败:流式正在录制中");
        }
        else if (code == 4103)
        {
            视图_语音消息.录音失败("录制时长太短");
        }
        else if (code == 32775)
        {
            视图_语音消息.录音失败("上传和翻译失败但是录音成功");
        }
        else if (code == 32777)
        {
            视图_语音消息.录音失败("翻译失败但是录音和上传成功");
        }
        else
        {
            视图_语音消息.录音失败("录制失败,请重试:" + Convert.ToString(code));
        }
    }
    void OnStreamingRecisRunning(int code, string fileid, string filePath, string result)
    {
        if (code == (int)QAVError.OK)
        {
            Debug.LogFormat("filePath:" + filePath);
            Debug.LogFormat("Stream is Running");
            Debug.LogFormat("result:" + result);
            Debug.LogFormat("录制中");
            // Interim results also go to 录音完成, so the view gets partial text several times before
            // the final result.
            视图_语音消息.录音完成(filePath, fileid, result);
        }
    }
}
