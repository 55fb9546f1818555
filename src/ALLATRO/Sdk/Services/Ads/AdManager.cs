using ALLATRO.Sdk.Services.Manager;
using BestHTTP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALLATRO.Sdk.Services.Ads
{
    /// <summary>
    /// Full-screen popup ads: asks the ad server for a popup set and hands it to the
    /// FullPopupController, which raises the callbacks held here.
    /// </summary>
    public class AdManager : MonoBehaviour
    {
        const string pathGetPopup = "ads/popup?id=";
        public FullPopupController fullPopupController;
        public ImageLoader imageLoader;
        public Sprite spriteCoin;
        public Action onOpening { get; set; }
        public Action onClosed { get; set; }
        public Action onLeavingApplication { get; set; }
        public Action<int> onGetReward { get; set; }
        public Action<string> onFailedToLoad { get; set; }

        void Awake()
        {
            fullPopupController.Init(imageLoader, spriteCoin);
        }

        public void LoadAd(int id)
        {
            HTTPRequest request;
            if (SdkManager.Instance.PrepareRequest(pathGetPopup + id, HTTPMethods.Get, (req, resp) => LoadAdCallback(id, resp), out request))
            {
                request.Send();
            }
            else if (onFailedToLoad != null)
            {
                onFailedToLoad("Sdk manager is not initialized");
            }
        }

        /// <summary>
        /// A set whose images are not in yet asks for them again and shows nothing.
        /// </summary>
        public void ShowAd(int id)
        {
            if (!fullPopupController.IsAdLoaded(id))
            {
                fullPopupController.TryLoadAd(id);
                return;
            }
            fullPopupController.ShowAd(id);
        }

        void LoadAdCallback(int id, HTTPResponse resp)
        {
            if (resp == null || !resp.IsSuccess)
            {
                if (onFailedToLoad != null)
                {
                    onFailedToLoad(resp == null ? "Request Time-out: Network connection problems" : resp.Message);
                }
                return;
            }
            ServerResponse<PopupResponse> popupResponse = JsonConvert.DeserializeObject<ServerResponse<PopupResponse>>(resp.DataAsText);
            if (popupResponse.code > 0)
            {
                if (onFailedToLoad != null)
                {
                    onFailedToLoad("error = " + popupResponse.code);
                }
                return;
            }
            fullPopupController.LoadAds(id, popupResponse.data.GroupId, popupResponse.data.ListAdData);
        }
    }

    /// <summary>
    /// A popup set as the ad server sends it; short JSON keys as in MoreGameResponse.
    /// </summary>
    public class PopupResponse
    {
        [JsonProperty("1")]
        public string GroupId { get; set; }
        [JsonProperty("2")]
        public List<PopupData> ListAdData { get; set; }
    }
}
