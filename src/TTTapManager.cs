using System.Collections.Generic;
using System.Threading.Tasks;
using LeanCloud.Storage;
using TapTap.Login;
using UnityEngine;

/// <summary>The mini game's player: signed in with TapTap, then into LeanCloud with that account.</summary>
public class TTTapManager : MonoBehaviour
{
    public static TTTapManager Instance;
    public static LCUser User;

    private void Awake()
    {
        Instance = this;
    }

    public async Task StartLoginAsync()
    {
        AccessToken accessToken = await TapLogin.Login();
        User = await LCUser.LoginWithTapTap(accessToken.accessToken, accessToken.macKey);
        Debug.LogFormat("TTTapManager 登录成功 {0}", User.Username);
        TTGameManager.Instance.IsLogin = true;
        TTGameManager.Instance.OnUserReady();
    }

    /// <summary>Adds v to the player's "world" score, then shows the ranking again.</summary>
    public async Task StartUpdateStatisticsAsync(long v)
    {
        await LCLeaderboard.UpdateStatistics(User, new Dictionary<string, double> { { "world", v } });
        await TTGameManager.Instance.获取排行榜数据();
    }
}
