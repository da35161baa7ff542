/*
 * Connects the game to the TapTap SDK: it initializes login, moments and analytics, keeps one
 * surviving instance, and runs a TapTap login or account bind when server sub-events ask for one.
 * A successful SDK login hands the access token and mac key to a coroutine that calls the game's
 * API server, which either logs the player in or binds the TapTap account to the logged-in game
 * account. The static TapProfile is shared state: SyncProfile fills it, Logout clears it, and the
 * CountDown coroutine fetches moment notifications only while it is set. Moment callbacks update
 * the dock's red dot and count.
 */
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Data;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using TapTap.Common;
using TapTap.Login;
using TapTap.Moment;
using TapTap.TapDB;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class TaptapManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so other code reaches the manager
    /// through Instance.
    /// </summary>
    public static TaptapManager Instance;

    public string AppId;
    public string ClientId;
    public LocalGameSettings LocalSettings;

    /// <summary>
    /// Returns an empty string, not null, while no profile is loaded.
    /// </summary>
    public static string Unionid { get { return TapProfile == null ? "" : TapProfile.unionid; } }

    public static Profile TapProfile;

    void Awake()
    {
        // The first instance persists across scene loads; any duplicate, such as one from a
        // reloaded scene, is destroyed.
        if (Instance == null)
        {
            Instance = this;
            GameObject.DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    void Start()
    {
        TapLogin.Init(ClientId);
        TapMoment.Init(ClientId);
        // Analytics is tagged with the channel "taptap" and the version string from LocalSettings,
        // so LocalSettings must be assigned before Start runs.
        TapDB.Init(clientID: ClientId, channelID: "taptap", gameVersion: LocalSettings.ToVersionString(), enableLog: true);
        TapDB.AdvertiserIDCollectionEnabled(false);
        StartCoroutine(CountDown());
        // The listed codes are forwarded to the server as TapSdk operation events with their
        // message. Code 20000 carries the unread count as text: "0" hides the dock red dot, and
        // any other value shows it with that count.
        TapMoment.SetCallback((code, msg) =>
        {
            Debug.Log(code + "---" + msg);
            if (code == 10000
            || code == 30000
            || code == 30100
            || code == 70000)
            {
                NetworkFactory.SendOperationEvent(OperationEventCode.TapSdk, code, msg);
            }
            if (code == 20000)
            {
                if (msg == "0")
                {
                    视图_Dock.Instance.内嵌动态红点 = false;
                }
                else
                {
                    视图_Dock.Instance.内嵌动态红点 = true;
                    视图_Dock.Instance.内嵌动态数量 = msg;
                }
            }
        });
        // Not awaited: the profile arrives later, and a failure is only logged.
        SyncProfile();
    }
    /// <summary>
    /// Loads the current TapTap profile into TapProfile. When no one is logged in the fetch throws,
    /// and TapProfile keeps whatever value it already had.
    /// </summary>
    async Task SyncProfile()
    {
        try
        {
            TapProfile = await TapLogin.FetchProfile();
        }
        catch (Exception)
        {
            Debug.LogFormat("taptap未登录");
        }
    }
    /// <summary>
    /// Each listener added here is removed in OnDisable with the same handler, so a disabled
    /// manager reacts to no server sub-events.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.TapOpenMoment, OnTap_打开动态);
        NetworkFactory.AddSubEventListener(SubEventCode.TapOpenScene, OnTap_打开场景入口);
        NetworkFactory.AddSubEventListener(SubEventCode.TapOpenReview, OnTap_打开评论);
        NetworkFactory.AddSubEventListener(SubEventCode.TapLogin, OnTap_登录);
        NetworkFactory.AddSubEventListener(SubEventCode.TapBind, OnTap_绑定);
        NetworkFactory.AddSubEventListener(SubEventCode.TapCloseMoment, OnTap_关闭动态);
    }
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapOpenMoment, OnTap_打开动态);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapOpenScene, OnTap_打开场景入口);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapOpenReview, OnTap_打开评论);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapLogin, OnTap_登录);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapBind, OnTap_绑定);
        NetworkFactory.RemoveSubEventListener(SubEventCode.TapCloseMoment, OnTap_关闭动态);
    }
    /// <summary>
    /// Parameter 1 is a moment id and parameter 2 a comment id. Only when both are non-empty is
    /// that specific moment closed; otherwise the parameterless Close is called.
    /// </summary>
    void OnTap_关闭动态(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out string moment_id);
        GameUtils.TryReadDic(response.Parameters, 2, out string comment_id);
        if (!string.IsNullOrEmpty(moment_id) && !string.IsNullOrEmpty(comment_id))
        {
            TapMoment.Close(moment_id, comment_id);
        }
        else
        {
            TapMoment.Close();
        }
    }
    void OnTap_绑定(ExitGames.Client.Photon.EventData response)
    {
        // Parameter 1 tells the bind whether to force it; the bind task is started without
        // awaiting.
        GameUtils.TryReadDic(response.Parameters, 1, out bool force);
        StartBindAsync(force);
    }
    void OnTap_登录(ExitGames.Client.Photon.EventData response)
    {
        Instance.StartLoginAsync();
    }
    void OnTap_打开评论(ExitGames.Client.Photon.EventData response)
    {
        LoadReview();
    }
    void OnTap_打开场景入口(ExitGames.Client.Photon.EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out string sceneId);
        LoadTapSceneById(sceneId);
    }
    void OnTap_打开动态(ExitGames.Client.Photon.EventData response)
    {
        // Opening the moments page resets the dock indicator to hidden, with a count of "0".
        TapMoment.Open((TapTap.Moment.Orientation)(-1));
        视图_Dock.Instance.内嵌动态红点 = false;
        视图_Dock.Instance.内嵌动态数量 = "0";
    }
    /// <summary>
    /// Runs the SDK login and, on success, starts PostLogin with the returned access token and mac
    /// key. Any exception is logged, with its code and message when it is a TapException, and the
    /// method returns before the final log, so no server request is made.
    /// </summary>
    public async Task StartLoginAsync()
    {
        try
        {

            Debug.LogFormat("------------------------开始登录");
            AccessToken accessToken = await TapLogin.Login();
            Debug.LogFormat("------------------------登录完成");
            Debug.Log("JalriMex 登录成功");
            StartCoroutine(PostLogin(accessToken.accessToken, accessToken.macKey));
        }
        catch (Exception e)
        {

            Debug.LogFormat("------------------------登录失败");
            if (e is TapException exception)
            {
                Debug.Log(string.Format("encounter exception:{0} message:{1}", exception.code, exception.message));

                // 处理登录取消的情况
                if (exception.code == 80002)
                {
                    Debug.Log("登录取消");
                }
            }
            return;
        }
        Debug.LogFormat("------------------------登录那啥");

    }

    /// <summary>
    /// Sends the TapTap credentials to the API server as query parameters, together with ClientId.
    /// On success the login view is hidden and the JSON body, read as a DiscuzLoginResponse, is
    /// passed to the main view; on failure the TapTap session is ended through Logout.
    /// </summary>
    IEnumerator PostLogin(string code, string key)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get($"{GameManager.Settings.ApiServer}/oauth/taptap/user?code={code}&key={key}&client_id={ClientId}");
        webRequest.SetRequestHeader("Accept", "application/json");
        yield return webRequest.SendWebRequest();
        NetworkFactory.PostRequest(webRequest, "TapTap登录失败", (str) =>
        {
            视图_用户登录.Instance.View.Hide(true);
            NetworkFactory.DiscuzLoginResponse response = Newtonsoft.Json.JsonConvert.DeserializeObject<NetworkFactory.DiscuzLoginResponse>(str);
            视图_主页默认界面.Instance.OnUserLoginSuccess(response);
        }, (errorMessage) =>
        {

            Instance.Logout();
        });
    }
    /// <summary>
    /// Performs the same SDK login as StartLoginAsync, but passes the token and force to
    /// TryPostBind; failures are only logged.
    /// </summary>
    public async Task StartBindAsync(bool force)
    {
        try
        {
            AccessToken accessToken = await TapLogin.Login();
            Debug.Log("JalriMex 登录成功");
            StartCoroutine(TryPostBind(accessToken.accessToken, accessToken.macKey, force));
        }
        catch (Exception e)
        {
            if (e is TapException exception)
            {
                Debug.Log(string.Format("encounter exception:{0} message:{1}", exception.code, exception.message));

                // 处理登录取消的情况
                if (exception.code == 80002)
                {
                    Debug.Log("登录取消");
                }
            }
        }
    }

    IEnumerator TryPostBind(string code, string key, bool force)
    {
        // force is written with bool.ToString, so the server receives "True" or "False".
        UnityWebRequest webRequest = UnityWebRequest.Get($"{GameManager.Settings.ApiServer}/oauth/taptap/user/bind?code={code}&key={key}&client_id={ClientId}&force={force.ToString()}");
        // The game's own session token from PlayerPrefs identifies the account to bind to.
        string token = PlayerPrefs.GetString("Token");
        webRequest.SetRequestHeader("Authorization", "Bearer " + token);
        webRequest.SetRequestHeader("Accept", "application/json");
        yield return webRequest.SendWebRequest();

        NetworkFactory.PostRequest(webRequest, "TapTap绑定失败", (str) =>
        {
            // Only the exact reply text "绑定成功" counts as success and refreshes TapProfile; any
            // other reply logs out of TapTap. In both cases the reply is shown as a top message.
            if (str != "绑定成功")
            {
                Instance.Logout();
            }
            else
            {
                SyncProfile();
            }
            Debug.LogFormat("绑定结果="+str);
            Components.IPL.Scripts.TopMessageViewModel.Show(str);
        }, (errorMessage) =>
        {
            Instance.Logout();
        });
    }

    /// <summary>
    /// Clearing TapProfile also empties Unionid and stops CountDown from fetching notifications.
    /// </summary>
    public void Logout()
    {
        TapLogin.Logout();
        TapProfile = null;
    }
    /// <summary>
    /// Checks for moment notifications once after 5 seconds, then every 60 seconds. If no profile
    /// is loaded at the first check, the dock shows the red dot with a count of "1" instead of
    /// fetching.
    /// </summary>
    IEnumerator CountDown()
    {
        yield return new WaitForSeconds(5);
        if (TapProfile != null)
        {
            TapMoment.FetchNotification();
        }
        else
        {
            // The dock may not exist yet at this point, so it is checked before use.
            if (视图_Dock.Instance != null)
            {
                视图_Dock.Instance.内嵌动态红点 = true;
                视图_Dock.Instance.内嵌动态数量 = "1";
            }
        }
        while (true)
        {
            if (TapProfile != null)
            {
                TapMoment.FetchNotification();
            }
            yield return new WaitForSeconds(60);
        }
    }

    /// <summary>
    /// Opens a moments page directly through the shortcut route, passing sceneId under the shortcut
    /// key.
    /// </summary>
    public void LoadTapSceneById(string sceneId)
    {
        Dictionary<string, object> map = new Dictionary<string, object>();
        map.Add(TapMomentConstants.TapMomentPageShortCutKey, sceneId);
        TapMoment.DirectlyOpen((TapTap.Moment.Orientation)(-1), TapMomentConstants.TapMomentPageShortCut, map);
    }

    public void LoadReview()
    {
        // Only a successful open is logged; a failed open has no effect.
        TapCommon.OpenReviewInTapTap(AppId, (openSuccess) =>
        {
            if (openSuccess)
            {
                Debug.Log("打开游戏评论区成功");
            }
        });
    }
    /// <summary>
    /// Stops CountDown and any pending login or bind request coroutines.
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
    }

}
