/*
 * Loads and shows a panel of more-games ads that slides up from below the screen, registering
 * itself with SdkManager as the MORE_GAME service while it exists. LoadMoreGames serves a list
 * from a PlayerPrefs cache or requests it with BestHTTP, and TakeAdData trims it to the fixed
 * listAdItem slots, fills them and fires onLoaded. ShowMoreGames computes the panel's start and
 * end positions and Update eases it between them; ClickAd and CloseAd reverse the slide and a
 * coroutine hides the panel 0.2 s later. Clicks log to AdHelper and reward a bundle only on its
 * first click.
 */
using ALLATRO.Sdk.Services.Interfaces;
using ALLATRO.Sdk.Services.Manager;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace ALLATRO.Sdk.Services.Ads
{
    public class MoreGameManager : MonoBehaviour, IMoreGamesManager, IG2Service
    {
        /// <summary>
        /// The slot count is a hard cap: TakeAdData drops ads beyond it and LoadMoreGames caps
        /// limit to it.
        /// </summary>
        public List<MoreGameItem> listAdItem = new List<MoreGameItem>();
        public GameObject panelAd;
        public Image scrollBarHandleImage;
        public Sprite spriteCoin;
        public RectTransform moreGameTransform;
        public ImageLoader imageLoader;
        const string pathGetMoreGame = "ads/moregames";
        MoreGameResponse cacheMoreGame;
        bool isAdLoading;
        bool isAdShowing;
        int lastOffset;
        int lastLimit;
        /// <summary>
        /// Seconds the scroll bar handle stays visible after a scroll; scrollBarShowTime counts
        /// down from this to 0 while it fades.
        /// </summary>
        float scrollBarShowTimeMax = 0.3f;
        float scrollBarShowTime = 0.3f;
        /// <summary>
        /// Start point just below the screen and the end point the panel rises to; ShowMoreGames
        /// sets both.
        /// </summary>
        Vector3 firstPoint;
        Vector3 secondPoint;
        RectTransform panelRectTransform;
        /// <summary>
        /// Start of the current slide; Update turns elapsed milliseconds over journeyLength into
        /// the lerp factor.
        /// </summary>
        DateTime startTime;
        float journeyLength;
        /// <summary>
        /// Direction of the slide; false drives the move-down branch in Update for as long as the
        /// panel stays active.
        /// </summary>
        bool isAnimationMoveUp = true;
        public Action onLoaded { get; set; }
        public Action<int, string> onFailedToLoad { get; set; }
        public Action onOpening { get; set; }
        public Action onClosed { get; set; }
        public Action onLeavingApplication { get; set; }
        public Action<int> onGetReward { get; set; }
        void Awake()
        {
            panelRectTransform = panelAd.GetComponent<RectTransform>();
            SdkManager.Instance.RegisterService(ALLATRO.Sdk.Services.Interfaces.ServiceType.MORE_GAME, this);
        }
        void OnDestroy()
        {
            SdkManager.Instance.UnregisterService(ALLATRO.Sdk.Services.Interfaces.ServiceType.MORE_GAME, this);
        }

        void Update()
        {
            if (isAdShowing)
            {
                // Fades the handle: 0.15 s into the 0.3 s window the color is white times 0.5,
                // reaching fully transparent at 0.
                if (scrollBarShowTime > 0)
                {
                    scrollBarShowTime -= Time.deltaTime;
                    if (scrollBarShowTime < 0)
                    {
                        scrollBarShowTime = 0;
                    }
                    scrollBarHandleImage.color = Color.white * scrollBarShowTime / scrollBarShowTimeMax;
                }

                if (isAnimationMoveUp)
                {
                    Vector3 current = moreGameTransform.localPosition;
                    // Eases toward secondPoint by lerping from the current position with factor
                    // elapsed ms / journeyLength, which Lerp clamps to 1: with journeyLength 419
                    // the panel covers 10% of the remaining gap about 42 ms in and snaps to the
                    // end from 419 ms on. It stops within 5 units, keeping the handle invisible
                    // meanwhile.
                    if (Math.Abs(current.y - secondPoint.y) > 5)
                    {
                        scrollBarHandleImage.color = Color.white * 0;
                        TimeSpan timeSpan = (DateTime.Now - startTime);
                        double distCovered = timeSpan.TotalMilliseconds;
                        double fracJourney = distCovered / journeyLength;
                        moreGameTransform.localPosition = Vector3.Lerp(moreGameTransform.localPosition, secondPoint, (float)fracJourney);
                    }
                }
            }
            // Kept outside the isAdShowing check, since ResetAd clears that flag as the slide down
            // begins; HidePanelAd deactivating the panel ends this branch.
            if (panelAd.activeSelf&&!isAnimationMoveUp)
            {
                if (Math.Abs(moreGameTransform.localPosition.y - firstPoint.y) > 5)
                {
                    scrollBarHandleImage.color = Color.white * 0;
                    TimeSpan timeSpan = (DateTime.Now - startTime);
                    double distCovered = timeSpan.TotalMilliseconds;
                    double fracJourney = distCovered / journeyLength;
                    moreGameTransform.localPosition = Vector3.Lerp(moreGameTransform.localPosition, firstPoint, (float)fracJourney);
                }
            }
        }

        const string MOREGAME_CACHE_TIME = "ALLATRO.Sdk.Services.Ads.MoreGames_cache_time";
        const string MOREGAME_CACHE = "ALLATRO.Sdk.Services.Ads.MoreGames_cache";
        const int MOREGAME_CACHE_TIMEOUT = 15; // 15 minutes

        /// <summary>
        /// Replaces all six callbacks at once; a null argument clears that callback, and every call
        /// site checks for null.
        /// </summary>
        public void RegisterListener(Action onLoaded, Action<int, string> onFailedToLoad, Action onOpened, Action onClosed, Action onLeavingApplication, Action<int> onGetReward)
        {
            this.onLoaded = onLoaded;
            this.onFailedToLoad = onFailedToLoad;
            this.onOpening = onOpened;
            this.onClosed = onClosed;
            this.onLeavingApplication = onLeavingApplication;
            this.onGetReward = onGetReward;
        }
        /// <summary>
        /// Returns true only when a shown panel was closed; an error while closing is swallowed and
        /// gives false.
        /// </summary>
        public bool OnBack()
        {
            try
            {
                if (isAdShowing)
                {
                    CloseAd();
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }
        /// <summary>
        /// Shows the handle at full white and restarts its fade from the full 0.3 s.
        /// </summary>
        public void OnScrollBarValueChange()
        {
            scrollBarShowTime = scrollBarShowTimeMax;
            scrollBarHandleImage.color = Color.white;
        }
        public bool IsMoreGamesShowing()
        {
            return isAdShowing;
        }
        public bool IsMoreGamesLoading()
        {
            return isAdLoading;
        }

        /// <summary>
        /// Unless isGetNew is set, a valid cache is applied and no request goes out. A limit of 0
        /// sends no limit, and larger limits are capped to the slot count: 10 with 6 slots becomes
        /// 6. The offset and limit are kept so ShowMoreGames can retry with them.
        /// </summary>
        public void LoadMoreGames(int offset = 0, int limit = 0, bool isGetNew = false)
        {
            if (isAdLoading)
            {
                return;
            }
            if (!isGetNew)
            {
                if (GetDataFromCache())
                {
                    return;
                }
            }

            try
            {
                if (limit > listAdItem.Count)
                {
                    limit = listAdItem.Count;
                }
                this.lastOffset = offset;
                this.lastLimit = limit;
                GetAd(offset, limit);
            }
            catch (Exception) { }
        }
        public bool ShowMoreGames()
        {
            try
            {
                // Showing, loading or having no list yet all report a failure and start a load
                // with the last offset and limit, which a valid cache may satisfy at once; this
                // call still returns false.
                if (isAdShowing || isAdLoading || cacheMoreGame == null)
                {
                    if (onFailedToLoad != null)
                    {
                        onFailedToLoad.Invoke(0, "isAdsShowing OR isAdsLoading");
                    }
                    LoadMoreGames(lastOffset, lastLimit);
                    return false;
                }
                if (cacheMoreGame == null)
                {
                    if (onFailedToLoad != null)
                    {
                        onFailedToLoad.Invoke(0, "Ad not loaded");
                    }
                    return false;
                }
                // An empty list fails without any callback.
                if (cacheMoreGame.ListAdData.Count == 0)
                {
                    return false;
                }
                isAdShowing = true;
                panelAd.SetActive(true);
                // Calls SetButton only on slots that hold an ad.
                for (int i = 0; i < listAdItem.Count; i++)
                {
                    if (i < cacheMoreGame.ListAdData.Count)
                    {
                        listAdItem[i].SetButton();
                    }
                    else
                    {
                        break;
                    }
                }

                if (onOpening != null)
                {
                    onOpening.Invoke();
                }
                AdHelper.SendLogShowAd(null, cacheMoreGame.GroupId);
                float ratio = 0;
                // Positions are in units scaled by ratio, so (Screen.height / 2) / ratio is the
                // half height in those units: 640 when GetOrientation() is 1, otherwise 360, or
                // 480 when GetScreenRatio() is 2. With one ad and orientation 1 on a 1920-pixel
                // screen, ratio is 1.5 and secondPoint.y is 409 - 640 = -231; each extra ad up to
                // four adds 230, and five or more use 1223.4.
                if (AdHelper.GetOrientation() == 1)
                {
                    ratio = Screen.height / 1280.0f;
                    if (cacheMoreGame.ListAdData.Count == 1)
                    {
                        secondPoint = Vector3.up * (409 - (Screen.height / 2) / ratio);
                    }
                    else if (cacheMoreGame.ListAdData.Count == 2)
                    {
                        secondPoint = Vector3.up * (639 - (Screen.height / 2) / ratio);
                    }
                    else if (cacheMoreGame.ListAdData.Count == 3)
                    {
                        secondPoint = Vector3.up * (869 - (Screen.height / 2) / ratio);
                    }
                    else if (cacheMoreGame.ListAdData.Count == 4)
                    {
                        secondPoint = Vector3.up * (1099 - (Screen.height / 2) / ratio);
                    }
                    else
                    {
                        secondPoint = Vector3.up * (1223.4f - (Screen.height / 2) / ratio);
                    }
                }
                else
                {
                    ratio = Screen.height / 720.0f;
                    if (AdHelper.GetScreenRatio() == 2)
                    {
                        ratio = Screen.height / 960.0f;
                    }
                    // In this branch each extra ad up to three adds 150 to the end point, and four
                    // or more use 689.
                    if (cacheMoreGame.ListAdData.Count == 1)
                    {
                        secondPoint = Vector3.up * (299 - (Screen.height / 2) / ratio);
                    }
                    else if (cacheMoreGame.ListAdData.Count == 2)
                    {
                        secondPoint = Vector3.up * (449 - (Screen.height / 2) / ratio);
                    }
                    else if (cacheMoreGame.ListAdData.Count == 3)
                    {
                        secondPoint = Vector3.up * (599 - (Screen.height / 2) / ratio);
                    }
                    else
                    {
                        secondPoint = Vector3.up * (689 - (Screen.height / 2) / ratio);
                    }
                }
                // Starts 10 units below the bottom edge: -650 with a 640 half height, giving a
                // journeyLength of 419 up to -231.
                firstPoint = Vector3.up * (-1 * (Screen.height / 2) / ratio - 10);
      
                moreGameTransform.localPosition = firstPoint;
                // DateTime.Now is wall-clock time, so the slide speed does not follow
                // Time.timeScale.
                startTime = DateTime.Now;
                journeyLength = Vector3.Distance(firstPoint, secondPoint);
                isAnimationMoveUp = true;
                return true;
            }
            catch (Exception) { }
            return false;
        }
        public bool HideMoreGames()
        {
            if (isAdShowing)
            {
                CloseAd();
            }
            return true;
        }

        /// <summary>
        /// First throws if no cached ad has this get id. The reward callback fires only on a
        /// bundle's first click; a repeat click logs flag 0 and makes no reward call.
        /// </summary>
        public void ClickAd(string adGetId)
        {
            MoreGameData moreGameData = cacheMoreGame.ListAdData.First(a => a.GetId == adGetId);
            if (!AdHelper.IsReceivedReward(moreGameData.BundleId))
            {
                AdHelper.SendLogClickAd(adGetId, 1);
                AdHelper.AddNewBundleReceivedReward(moreGameData.BundleId);
                if (onLeavingApplication != null)
                {
                    onLeavingApplication.Invoke();
                }
                if (onGetReward != null)
                {
                    onGetReward.Invoke(moreGameData.Reward);
                }
            }
            else
            {
                AdHelper.SendLogClickAd(adGetId, 0);
                if (onLeavingApplication != null)
                {
                    onLeavingApplication.Invoke();
                }
            }
            // ResetAd clears the showing flag before the slide down starts, which is why Update's
            // move-down branch does not check it.
            ResetAd();
            AdHelper.OpenGame(moreGameData.BundleId, moreGameData.StoreUrl);
            startTime = DateTime.Now;
            journeyLength = Vector3.Distance(secondPoint, firstPoint);
            isAnimationMoveUp = false;
            // The coroutine is started by name, so renaming HidePanelAd breaks it without a
            // compile error.
            StartCoroutine("HidePanelAd");
        }
        public void CloseAd()
        {
            if (onClosed != null)
            {
                onClosed.Invoke();
            }

            // Needs a cached list, since the close log reads its group id.
            AdHelper.SendLogCloseAd(cacheMoreGame.GroupId);
            startTime = DateTime.Now;
            journeyLength = Vector3.Distance(secondPoint, firstPoint);
            isAnimationMoveUp = false;
            StartCoroutine("HidePanelAd");
            ResetAd();
        }
        IEnumerator HidePanelAd()
        {
            yield return new WaitForSeconds(0.2f);
            panelAd.SetActive(false);
        }
        /// <summary>
        /// Both keys must be present and non-empty, and the saved UTC time plus
        /// MOREGAME_CACHE_TIMEOUT minutes must still be later than now: saved at 12:00, the cache
        /// serves until 12:15. The payload must also hold at least one ad; it then goes through
        /// TakeAdData and true tells callers to skip the request.
        /// </summary>
        bool GetDataFromCache()
        {
            string cacheTime = PlayerPrefs.GetString(MOREGAME_CACHE_TIME, null);
            string cacheData = PlayerPrefs.GetString(MOREGAME_CACHE, null);
            if (!string.IsNullOrEmpty(cacheTime) && !string.IsNullOrEmpty(cacheData))
            {
                // The time is written and read in the invariant culture, so a change of the
                // device's language does not break the cache.
                DateTime time = DateTime.Parse(cacheTime, System.Globalization.CultureInfo.InvariantCulture);

                int checktimeout = DateTime.Compare(time.AddMinutes(MOREGAME_CACHE_TIMEOUT), DateTime.UtcNow);
                if (checktimeout > 0)// not out of date
                {
                    ServerResponse<MoreGameResponse> moreGameResponse = JsonConvert.DeserializeObject<ServerResponse<MoreGameResponse>>(cacheData);
                    if (moreGameResponse != null
                        && moreGameResponse.data != null
                        && moreGameResponse.data.ListAdData != null
                        && moreGameResponse.data.ListAdData.Count > 0)
                    {
                        TakeAdData(moreGameResponse.data);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Clears the loading flag too, so LoadMoreGames can start a new request after a close or
        /// click.
        /// </summary>
        void ResetAd()
        {
            isAdShowing = false;
            isAdLoading = false;
        }
        /// <summary>
        /// A missing or empty list is ignored, keeping the previous cache and firing no onLoaded.
        /// </summary>
        void TakeAdData(MoreGameResponse moreGameResponse)
        {
            #region check valid data

            if (moreGameResponse == null
                || moreGameResponse.ListAdData == null
                || moreGameResponse.ListAdData.Count == 0)
            {
                return;
            }

            // Trims from the end, keeping the first entries: eight ads with six slots keep the
            // first six. The list passed in is changed in place.
            while (moreGameResponse.ListAdData.Count > listAdItem.Count)
            {
                moreGameResponse.ListAdData.RemoveAt(moreGameResponse.ListAdData.Count - 1);
            }
            #endregion
            cacheMoreGame = moreGameResponse;

            for (int i = 0; i < listAdItem.Count; i++)
            {
                if (i < cacheMoreGame.ListAdData.Count)
                {
                    MoreGameData item = cacheMoreGame.ListAdData[i];
                    // Slots past the list are deactivated so a shorter list hides leftover items.
                    listAdItem[i].gameObject.SetActive(true);
                    if (i == 0)
                    {
                        listAdItem[i].SetItem(item, spriteCoin, this);
                    }
                    else
                    {
                        listAdItem[i].SetItem(item, spriteCoin, this);
                    }
                }
                else
                {
                    listAdItem[i].gameObject.SetActive(false);
                }
            }
            if (onLoaded != null)
            {
                onLoaded.Invoke();
            }
        }
        void GetAd(int offset, int limit)
        {
            try
            {
                StringBuilder pathAPI = new StringBuilder();
                pathAPI.Append(pathGetMoreGame);
                // Builds a path such as ads/moregames?orientation=1&os=<os>&limit=6, adding offset
                // and limit only when non-zero.
                pathAPI.Append("?orientation=" + AdHelper.GetOrientation());
                pathAPI.Append("&os=" + AdHelper.GetOS());

                if (offset != 0)
                {
                    pathAPI.Append("&offset=" + offset);
                }

                if (limit != 0)
                {
                    pathAPI.Append("&limit=" + limit);
                }

                // Set just before the request is sent and cleared first thing in the callback, or
                // here when it cannot be sent, so LoadMoreGames cannot queue a second request.
                isAdLoading = true;
                BestHTTP.HTTPRequest request;
                // If PrepareRequest returns false, nothing is sent, the loading flag is cleared
                // and 400 is reported.
                if (ALLATRO.Sdk.Services.Manager.SdkManager.Instance.PrepareRequest(pathAPI.ToString(), BestHTTP.HTTPMethods.Get, this.GetAdCallback, out request))
                {
                    request.Send();
                }
                else
                {
                    isAdLoading = false;
                    if (onFailedToLoad != null)
                    {
                        onFailedToLoad.Invoke(400, "Sdk manager is not initialized");
                    }
                }
            }
            catch (Exception)
            {
                isAdLoading = false;
                if (onFailedToLoad != null)
                {
                    onFailedToLoad.Invoke(400, "Sdk manager is not initialized");
                }
                return;
            }
        }
        void GetAdCallback(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
        {
            isAdLoading = false;
            // No response falls back to the cache, even when isGetNew asked for fresh data; 408 is
            // reported only when no valid cache exists.
            if (resp == null)
            {
                if (!GetDataFromCache())
                {
                    if (onFailedToLoad != null)
                    {
                        onFailedToLoad.Invoke(408, "Request Time-out: Network connection problems");
                    }
                }
                return;
            }

            if (resp.IsSuccess)
            {
                if (string.IsNullOrEmpty(resp.DataAsText))
                {
                    if (!GetDataFromCache())
                    {
                        if (onFailedToLoad != null)
                        {
                            onFailedToLoad.Invoke(408, "Request Time-out: Network connection problems");
                        }
                    }
                    return;
                }
                try
                {
                    ServerResponse<MoreGameResponse> moreGameResponse = JsonConvert.DeserializeObject<ServerResponse<MoreGameResponse>>(resp.DataAsText);
                    // A positive code in the body counts as a server error: it is reported, and
                    // the body is neither cached nor applied.
                    if (moreGameResponse.code > 0)
                    {
                        if (onFailedToLoad != null)
                        {
                            onFailedToLoad.Invoke(moreGameResponse.code, "error = " + moreGameResponse.code);
                        }
                        return;
                    }
                    // The raw body and the UTC time are saved before TakeAdData, so
                    // GetDataFromCache can serve the body until the timeout passes.
                    PlayerPrefs.SetString(MOREGAME_CACHE_TIME, DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    PlayerPrefs.SetString(MOREGAME_CACHE, resp.DataAsText);
                    TakeAdData(moreGameResponse.data);
                }
                catch (Exception exception)
                {
                    // Deserialization or TakeAdData failures are reported with the HTTP status
                    // code.
                    if (onFailedToLoad != null)
                    {
                        onFailedToLoad.Invoke(resp.StatusCode, "Exception " + exception);
                    }
                    return;
                }
            }
            else
            {
                // Non-success statuses also fall back to the cache before reporting the status and
                // message.
                if (!GetDataFromCache())
                {
                    if (onFailedToLoad != null)
                    {
                        onFailedToLoad.Invoke(resp.StatusCode, resp.Message);
                    }
                }
                return;
            }
        }
    }
}
