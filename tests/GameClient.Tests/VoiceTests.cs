/*
 * Tests the voice manager and the voice message view. Starting sets up the voice context for the
 * world channel. Pressing talk starts a streaming recording, and releasing it saves a numbered
 * .silk file under the persistent data path. Repeated presses, too-short recordings and error
 * callbacks each leave their own message on the view.
 */
using System.IO;
using Host;
using TencentMobileGaming;
using UnityEngine;
using Xunit;

public class VoiceTests : SceneTest
{
    readonly 视图_语音消息 voice;

    public VoiceTests()
    {
        new GameObject("VoiceManager").AddComponent<VoiceManager>();
        voice = HostScene.View<视图_语音消息>();
        PlayerLoop.RunFrame();
    }

    [Fact]
    public void StartInitialisesVoiceForTheWorldChannelAndPollsEveryFrame()
    {
        var context = ITMGContext.GetInstance();
        Assert.Equal(("0000000000", "10001"), (context.AppId, context.OpenId));
        // The control's auth buffer equals one built from the same app id, channel and open id.
        Assert.Equal(QAVAuthBuffer.GenAuthBuffer(0, "长坂坡世界频道", "10001", "YOUR_APP_KEY"), context.GetPttCtrl().AuthBuffer);

        voice.按下说话();
        PlayerLoop.Run(1);
        Assert.EndsWith(".silk", voice.FilePath);
        voice.松开说话();
        PlayerLoop.RunFrame();
    }

    [Fact]
    public void ARecordingOfTwoSecondsIsShownAndNamedInTurn()
    {
        voice.按下说话();
        PlayerLoop.Run(2);
        voice.松开说话();
        PlayerLoop.RunFrame();
        // The file lands directly in the persistent data path, and its name without extension
        // parses as a number.
        Assert.Equal(Application.persistentDataPath, Path.GetDirectoryName(voice.FilePath));
        Assert.True(File.Exists(voice.FilePath));
        Assert.StartsWith("gme-file-", voice.FileId);
        Assert.Equal("", voice.Text);
        int first = int.Parse(Path.GetFileNameWithoutExtension(voice.FilePath));

        voice.按下说话();
        // A second press while recording is rejected with a message, and the first recording keeps
        // going.
        voice.按下说话();
        Assert.Equal("录制失败:流式正在录制中", voice.Message);
        PlayerLoop.Run(1.5f);
        voice.松开说话();
        PlayerLoop.RunFrame();
        // Each saved file is named with the previous number plus one.
        Assert.Equal((first + 1) + ".silk", Path.GetFileName(voice.FilePath));

        voice.按下说话();
        // Half a second is too short to keep, while 1.5 and 2 seconds both saved.
        PlayerLoop.Run(0.5f);
        voice.松开说话();
        PlayerLoop.RunFrame();
        Assert.Equal("录制时长太短", voice.Message);

        // A nonzero code in the completion callback is shown in the retry message.
        VoiceManager.OnStreamingRecComplete(12345, "", "", "");
        Assert.Equal("录制失败,请重试:12345", voice.Message);
    }
}
