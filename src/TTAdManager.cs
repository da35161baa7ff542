/*
 * Loads and shows a rewarded ad, waiting out a cooldown measured from LastShowAt. 加载广告 works out
 * the wait, LoadAd starts a coroutine that sets PangleManager.UnitId and asks AdFunctionScript to
 * load, and OnAdLoad then shows the ad. If 停止加载 runs in the meantime, it sets the static UserStop
 * flag, so OnAdLoad does nothing.
 */
using ByteDance.Union;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TTAdManager : MonoBehaviour
{
    public static TTAdManager Instance;
    public static bool UserStop = false;
    private void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// Starts ten minutes in the past, so any WaitSecond up to 600 gives a zero delay on the first
    /// call.
    /// </summary>
    public static DateTime LastShowAt = DateTime.Now.AddMinutes(-10);
    public int WaitSecond;

    public string UnitId1;
    public string UnitId2;
    public string UnitId3;
    public void 加载广告()
    {
        TTGameManager.Instance.LoadingAd = true;
        TTGameManager.Instance.AdLoadingSecond = 60;

        // Drops any earlier pending load, so only the newest request runs its countdown.
        StopAllCoroutines();
        Debug.LogFormat("LastShowAt = " + LastShowAt);
        DateTime now = DateTime.Now;
        Debug.LogFormat("now = " + now);
        TimeSpan span = now - LastShowAt;
        // For example, WaitSecond 30 with 12 seconds elapsed gives 18; a negative result is
        // clamped to 0 below.
        float delay = (float)(WaitSecond - span.TotalSeconds);
        Debug.LogFormat("span.TotalSeconds = " + span.TotalSeconds);
        Debug.LogFormat("delay = " + delay);
        if (delay < 0)
        {
            delay = 0;
        }
        Debug.LogFormat("延迟{0}秒加载广告:", delay);
        this.LoadAd(delay, this.UnitId1);
    }


    public void LoadAd(float second, string uid)
    {
        Debug.LogFormat("start to load " + uid);
        StartCoroutine(LoadAdAsync(second, uid));
    }
    IEnumerator LoadAdAsync(float second, string uid)
    {
        Debug.LogFormat("LoadAdAsync ... " + uid);
        yield return new WaitForSeconds(second);
        // Cleared only after the wait, so a stop before this point still cancels the load through
        // StopAllCoroutines.
        UserStop = false;
        PangleManager.UnitId = uid;
        Debug.LogFormat("PangleManager.UnitId = ... " + PangleManager.UnitId);
        AdFunctionScript.Instance.LoadExpressRewardAdV();
    }
    public void 停止加载()
    {
        UserStop = true;
        TTGameManager.Instance.LoadingAd = false;
        StopAllCoroutines();
    }

    public void OnAdLoad()
    {
        //延迟之后,广告已经停止,则不显示.
        if (UserStop)
        {
            return;
        }
        AdFunctionScript.Instance.ShowRewardAd();
        TTGameManager.Instance.LoadingAd = false;
    }
}
