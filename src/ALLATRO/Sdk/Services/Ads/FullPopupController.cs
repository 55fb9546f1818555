/*
 * Shows a full-screen, swipeable popup of cross-promotion ads. LoadAds stores each ad set under an
 * integer id and asks the ImageLoader for each image; the loader's events feed sprites back into
 * every stored set that lists that bundle, and a set counts as loaded once it holds one sprite.
 * ShowAd hands the set to FullPopupItem, which builds the slides and calls back OnShowAds,
 * ClickAds or CloseAds; those use idAdShowing to find the shown set and report to AdHelper and the
 * AdManager callbacks. Init must run before LoadAds or TryLoadAd, since both use the loader it
 * stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALLATRO.Sdk.Services.Ads
{
    public class FullPopupController : MonoBehaviour
    {
        /// <summary>
        /// Ad sets by id; reloading an id that has no sprite replaces its entry, dropping the old
        /// set and its sprite map.
        /// </summary>
        private Dictionary<int, FullPopupData> dictPopupData = new Dictionary<int, FullPopupData>();
        private List<string> listAdGameNameShowing = new List<string>();
        /// <summary>
        /// Bundles already logged as shown; nothing here clears it, so each bundle logs one
        /// impression per controller instance.
        /// </summary>
        private List<string> listBundleIdShowed = new List<string>();
        private ImageLoader imageLoader;
        private Sprite coinSprite;
        private int viewTime;
        private bool isAdShowing;
        /// <summary>
        /// Id of the set on screen; OnShowAds, ClickAds and CloseAds look it up in dictPopupData,
        /// so ShowAd must have set it first.
        /// </summary>
        private int idAdShowing;
        public AdManager adsManager;
        public FullPopupItem itemAds;

        public void Init(ImageLoader imageLoader, Sprite coinSprite)
        {
            this.imageLoader = imageLoader;
            this.coinSprite = coinSprite;
            // Subscribes to both loader events; calling Init twice adds each handler twice.
            imageLoader.onImageLoaded += LoadImageDone;
            imageLoader.onImageFailedToLoad += LoadImageFail;
        }

        public bool IsAdShowing()
        {
            return isAdShowing;
        }

        public void LoadAds(int id, string groupId, List<PopupData> adData)
        {
            // An id that already has a sprite is kept untouched and nothing is requested;
            // otherwise the set is rebuilt from adData and every image is requested again.
            if (dictPopupData.ContainsKey(id))
            {
                if (dictPopupData[id].IsAdLoaded())
                {
                    return;
                }
                else
                {
                    dictPopupData[id] = new FullPopupData(id, groupId, adData);
                }
            }
            else
            {
                dictPopupData.Add(id, new FullPopupData(id, groupId, adData));
            }
           
            for (int i = 0; i < adData.Count; i++)
            {
                imageLoader.GetImage(adData[i].BundleId, adData[i].ImgUrl, AdEnums.ImageType.POPUP);
            }
        }

        public bool IsAdLoaded(int id)
        {
            if (dictPopupData.ContainsKey(id) && dictPopupData[id].IsAdLoaded())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-requests only the images of the set that still have no sprite; an unknown id does
        /// nothing.
        /// </summary>
        public void TryLoadAd(int id)
        {
            if (dictPopupData.ContainsKey(id))
            {
                for (int i = 0; i < dictPopupData[id].ListAdData.Count; i++)
                {
                    PopupData adItem = dictPopupData[id].ListAdData[i];
                    if (dictPopupData[id].DictSprite.ContainsKey(adItem.BundleId))
                    {
                        continue;
                    }
                    imageLoader.GetImage(adItem.BundleId, adItem.ImgUrl, AdEnums.ImageType.POPUP);
                }
            }
        }

        public void ShowAd(int id)
        {
            try
            {
                if (!dictPopupData.ContainsKey(id) || !dictPopupData[id].IsAdLoaded())
                {
                    return;
                }

                // Only one popup at a time: a second ShowAd while one is up is ignored without any
                // callback.
                if (isAdShowing)
                {
                    return;
                }

                if (adsManager.onOpening != null)
                {
                    adsManager.onOpening();
                }

                listAdGameNameShowing = new List<string>(dictPopupData[id].DictSprite.Keys);
                idAdShowing = id;
                isAdShowing = true;
                viewTime = 0;
                // The screen size is passed as the slide size, so each slide fills the screen;
                // SetItem builds slides only for bundles that already have a sprite.
                itemAds.SetItem(dictPopupData[id].ListAdData, dictPopupData[id].DictSprite, coinSprite, this, Screen.width, Screen.height);
                itemAds.gameObject.SetActive(true);
            }
            catch (Exception)
            {
                // Any failure while opening reports a close, and hides the panel if the state had
                // already been set to showing.
                if (adsManager.onClosed != null)
                {
                    adsManager.onClosed();
                }

                if (isAdShowing)
                {
                    isAdShowing = false;
                    itemAds.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Called when a slide becomes centered; the impression and show log go to AdHelper only
        /// the first time a bundle is seen.
        /// </summary>
        public void OnShowAds(string bundleId)
        {
            if (!listBundleIdShowed.Contains(bundleId))
            {
                listBundleIdShowed.Add(bundleId);
                PopupData data = dictPopupData[idAdShowing].GetPopupDataByBundleId(bundleId);
                AdHelper.AddToListAdImpressions(data.BundleId, data.ImgUrl);
                AdHelper.SendLogShowAd(data.GetId, null);
            }
        }

        public void ClickAds(string bundleId)
        {
            PopupData data = dictPopupData[idAdShowing].GetPopupDataByBundleId(bundleId);
            // The reward goes out only on a bundle's first click; later clicks still fire
            // onGetReward, but with 0, and log the click with flag 0 instead of 1.
            if (!AdHelper.IsReceivedReward(data.BundleId))
            {
                if (adsManager.onLeavingApplication != null)
                {
                    adsManager.onLeavingApplication();
                }
                if (adsManager.onGetReward != null)
                {
                    adsManager.onGetReward(data.Reward);
                }
                AdHelper.SendLogClickAd(data.GetId, 1);
                AdHelper.AddNewBundleReceivedReward(data.BundleId);
            }
            else
            {
                if (adsManager.onLeavingApplication != null)
                {
                    adsManager.onLeavingApplication();
                }
                if (adsManager.onGetReward != null)
                {
                    adsManager.onGetReward(0);
                }
                AdHelper.SendLogClickAd(data.GetId, 0);
            }
            // The popup is hidden before the store page opens.
            ResetAds();
            AdHelper.OpenGame(data.BundleId, data.StoreUrl);
        }

        public void CloseAds()
        {
            // Reads the shown set before ResetAds so the close log carries its group id.
            FullPopupData fullPopupData = dictPopupData[idAdShowing];
            if (adsManager.onClosed != null)
            {
                adsManager.onClosed();
            }
            AdHelper.SendLogCloseAd(fullPopupData.GroupId);
            ResetAds();
        }

        private void ResetAds()
        {
            isAdShowing = false;
            itemAds.gameObject.SetActive(false);
        }

        /// <summary>
        /// A single failed image reports a load failure even when other images of the same set
        /// loaded.
        /// </summary>
        private void LoadImageFail(string bundleId)
        {
            if (adsManager.onFailedToLoad != null)
            {
                adsManager.onFailedToLoad("Cannot load image");
            }
        }

        /// <summary>
        /// Adds the sprite to every set whose list contains the bundle, so sets sharing a bundle
        /// share one download; a repeat load replaces the stored sprite.
        /// </summary>
        private void LoadImageDone(string bundleId, Sprite sprite)
        {
            foreach (KeyValuePair<int, FullPopupData> pair in dictPopupData)
            {
                if (pair.Value.GetPopupDataByBundleId(bundleId) != null)
                {
                    if (pair.Value.DictSprite.ContainsKey(bundleId))
                    {
                        pair.Value.DictSprite[bundleId] = sprite;
                    }
                    else
                    {
                        pair.Value.DictSprite.Add(bundleId, sprite);
                    }
                }
            }
        }
    }
}
