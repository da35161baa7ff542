// Stand-in for Tencent GME voice (TencentMobileGaming) and the microphone: a plain stand-in with only
// the members this project calls. Recording writes a file of silence where it is asked to; there is
// no speech recognition here, so the recognised text is empty. Events are delivered by QAVSDK_Poll.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace TencentMobileGaming
{
    public enum QAVError
    {
        OK = 0,
    }

    public delegate void QAVStreamingRecognitionCallback(int code, string fileid, string filePath, string result);

    public class ITMGContext
    {
        static readonly ITMGContext instance = new ITMGContext();
        readonly ITMGPTT ptt = new ITMGPTT();

        public string AppId { get; private set; }
        public string OpenId { get; private set; }

        public static ITMGContext GetInstance() => instance;

        public int Init(string appId, string openId)
        {
            AppId = appId;
            OpenId = openId;
            return (int)QAVError.OK;
        }

        public ITMGPTT GetPttCtrl() => ptt;
    }

    public class ITMGPTT
    {
        /// <summary>What StartRecording answers while a recording runs, or before an auth buffer was applied.</summary>
        public const int ErrorBusy = 4100, ErrorNoAuth = 4101;
        /// <summary>The completion code of a recording shorter than one second.</summary>
        public const int ErrorTooShort = 4103;

        internal readonly Queue<Action> pending = new Queue<Action>();
        string recordingPath;
        float startedAt, lastRunningAt;
        int files;

        public event QAVStreamingRecognitionCallback OnStreamingSpeechComplete;
        public event QAVStreamingRecognitionCallback OnStreamingSpeechisRunning;

        public byte[] AuthBuffer { get; private set; }

        public int ApplyPTTAuthbuffer(byte[] authBuffer)
        {
            AuthBuffer = authBuffer;
            return (int)QAVError.OK;
        }

        public int StartRecordingWithStreamingRecognition(string filePath, string language)
        {
            if (AuthBuffer == null) return ErrorNoAuth;
            if (recordingPath != null) return ErrorBusy;
            recordingPath = filePath;
            startedAt = lastRunningAt = Time.time;
            return (int)QAVError.OK;
        }

        public int StopRecording()
        {
            if (recordingPath == null) return (int)QAVError.OK;
            string path = recordingPath;
            float seconds = Time.time - startedAt;
            recordingPath = null;
            if (seconds < 1f)
            {
                pending.Enqueue(() => OnStreamingSpeechComplete?.Invoke(ErrorTooShort, "", "", ""));
                return (int)QAVError.OK;
            }
            File.WriteAllBytes(path, new byte[(int)(seconds * 1600)]);
            string fileId = "gme-file-" + ++files;
            pending.Enqueue(() => OnStreamingSpeechComplete?.Invoke((int)QAVError.OK, fileId, path, ""));
            return (int)QAVError.OK;
        }

        /// <summary>While recording, one running event a second.</summary>
        internal void Poll()
        {
            if (recordingPath != null && Time.time - lastRunningAt >= 1f - 0.0001f)
            {
                lastRunningAt = Time.time;
                OnStreamingSpeechisRunning?.Invoke((int)QAVError.OK, "", recordingPath, "");
            }
            while (pending.Count > 0) pending.Dequeue()();
        }
    }

    public static class QAVAuthBuffer
    {
        /// <summary>The room's credentials, signed with the app key (HMAC-SHA256).</summary>
        public static byte[] GenAuthBuffer(int appId, string roomId, string openId, string key)
        {
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key));
            return hmac.ComputeHash(Encoding.UTF8.GetBytes(appId + "|" + roomId + "|" + openId));
        }
    }

    public static class QAVNative
    {
        public static void QAVSDK_Poll() => ITMGContext.GetInstance().GetPttCtrl().Poll();
    }
}
