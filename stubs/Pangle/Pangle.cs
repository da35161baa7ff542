// Stand-in for Pangle rewarded ads (ByteDance.Union): a plain stand-in. Loading takes one second and
// answers TTAdManager.OnAdLoad, or TTGameManager.OnAdError when the unit id is empty; playing takes one
// second and answers TTGameManager.OnVideoComplete with a new reward id.
using System;
using System.Collections;
using UnityEngine;

namespace ByteDance.Union
{
    public static class PangleManager
    {
        public static string UnitId;
    }

    public class AdFunctionScript : MonoBehaviour
    {
        /// <summary>The error a unit with no ad answers.</summary>
        public const int NoAdCode = 20001;

        public static AdFunctionScript Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void LoadExpressRewardAdV()
        {
            string unitId = PangleManager.UnitId;
            StartCoroutine(After(1, () =>
            {
                if (string.IsNullOrEmpty(unitId)) TTGameManager.Instance.OnAdError(NoAdCode);
                else TTAdManager.Instance.OnAdLoad();
            }));
        }

        public void ShowRewardAd()
        {
            StartCoroutine(After(1, () => TTGameManager.Instance.OnVideoComplete(Guid.NewGuid().ToString("N"))));
        }

        IEnumerator After(float seconds, Action answer)
        {
            yield return new WaitForSeconds(seconds);
            answer();
        }
    }
}
