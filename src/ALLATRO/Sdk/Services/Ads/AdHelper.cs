using ALLATRO.Sdk.Services.Manager;
using BestHTTP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALLATRO.Sdk.Services.Ads
{
    /// <summary>
    /// Screen and OS facts for the ad requests, the bundles already rewarded and the impressions
    /// (kept in PlayerPrefs), the store link, and the show, click and close logs sent to the ad
    /// server.
    /// </summary>
    public static class AdHelper
    {
        const string REWARDED_BUNDLES = "ALLATRO.Sdk.Services.Ads.rewarded_bundles";
        const string AD_IMPRESSIONS = "ALLATRO.Sdk.Services.Ads.impressions";

        /// <summary>
        /// 1 for portrait, 2 for landscape.
        /// </summary>
        public static int GetOrientation()
        {
            return Screen.height >= Screen.width ? 1 : 2;
        }

        /// <summary>
        /// 2 for screens near 4:3, 1 for wider ones.
        /// </summary>
        public static int GetScreenRatio()
        {
            return Math.Max(Screen.width, Screen.height) < 1.5f * Math.Min(Screen.width, Screen.height) ? 2 : 1;
        }

        /// <summary>
        /// 1 for Android, 2 for iOS.
        /// </summary>
        public static int GetOS()
        {
#if UNITY_IOS
            return 2;
#else
            return 1;
#endif
        }

        public static bool IsReceivedReward(string bundleId)
        {
            return GetList(REWARDED_BUNDLES).Contains(bundleId);
        }

        public static void AddNewBundleReceivedReward(string bundleId)
        {
            AddToList(REWARDED_BUNDLES, bundleId);
        }

        public static void AddToListAdImpressions(string bundleId, string imgUrl)
        {
            AddToList(AD_IMPRESSIONS, bundleId + " " + imgUrl);
        }

        static List<string> GetList(string key)
        {
            return JsonConvert.DeserializeObject<List<string>>(PlayerPrefs.GetString(key, "[]"));
        }

        static void AddToList(string key, string value)
        {
            List<string> list = GetList(key);
            list.Add(value);
            PlayerPrefs.SetString(key, JsonConvert.SerializeObject(list));
        }

        public static void OpenGame(string bundleId, string storeUrl)
        {
            Application.OpenURL(storeUrl);
        }

        public static void SendLogShowAd(string getId, string groupId)
        {
            SendLog("ads/log/show?id=" + getId + "&group=" + groupId);
        }

        public static void SendLogClickAd(string getId, int isReward)
        {
            SendLog("ads/log/click?id=" + getId + "&reward=" + isReward);
        }

        public static void SendLogCloseAd(string groupId)
        {
            SendLog("ads/log/close?group=" + groupId);
        }

        static void SendLog(string path)
        {
            HTTPRequest request;
            if (SdkManager.Instance.PrepareRequest(path, HTTPMethods.Get, (req, resp) => { }, out request))
            {
                request.Send();
            }
        }
    }
}
