/*
 * Builds the popup's slide content: one screen-sized slide under contentRectTransform for each ad
 * that has a sprite, plus a centered row of dots when more than one ad shows. Each slide's button
 * and the center-change callback report back to FullPopupController by bundle id, and Reset
 * destroys the slides and dots before the controller is told about a click or a close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALLATRO.Sdk.Services.Ads
{
    public class FullPopupItem : MonoBehaviour
    {
        private FullPopupController popupController;
        /// <summary>
        /// Maps slide order to bundle id for ChangeCurrentAdsCenter; Reset must clear it before the
        /// next SetItem, or Add throws on the repeated index.
        /// </summary>
        private Dictionary<int, string> dictIndexBundleId = new Dictionary<int, string>();
        private float distanceBetweenTwoDot = 40;
        public GameObject slideItem;
        public RectTransform contentRectTransform;
        public CanvasScaler canvasScaler;
        public RectTransform dotGroupTransform;
        public GameObject dotPrefab;

        public void SetItem(List<PopupData> listAdData, Dictionary<string, Sprite> dictSprite, Sprite spriteCoin, FullPopupController popupController,
            int cellSizeX, int cellSizeY)
        {
            // Scales the screen size into canvas units: with a reference width of 720 and a
            // 1080x1920 screen, ratio is 0.667 and each slide becomes 720x1280.
            float ratio = canvasScaler.referenceResolution.x / cellSizeX;
            this.popupController = popupController;
            int index = 0;
            for (int i = 0; i < listAdData.Count; i++)
            {
                if (dictSprite.ContainsKey(listAdData[i].BundleId))
                {
                    GameObject clone = Instantiate(slideItem);
                    clone.transform.SetParent(contentRectTransform, false);
                    clone.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSizeX * ratio, cellSizeY * ratio);
                    clone.gameObject.name = listAdData[i].BundleId;
                    dictIndexBundleId.Add(index, clone.gameObject.name);
                    index++;

                    Button btn = clone.GetComponent<Button>();
                    // The listener reads the clone's name, which holds its bundle id.
                    btn.onClick.AddListener(delegate
                    {
                        OpenGame(clone.gameObject.name);
                    });

                    SlideItem item = clone.GetComponent<SlideItem>();
                    PopupData data = listAdData[i];
                    item.SetItem(data.BundleId, dictSprite[listAdData[i].BundleId], spriteCoin, data.Reward);
                }
            }
            // dictSprite only gets bundles from the list, so its count matches the slide count; a
            // single slide gets no dots.
            if (dictSprite.Count > 1)
            {
                insertDot(dictSprite.Count);
            }
        }

        public void insertDot(int numOfDot)
        {
            float locationX = 0;

            // Centers the row on x = 0 with 40 units between dots: four dots start at -60 (-60,
            // -20, 20, 60), three at -40 (-40, 0, 40).
            if (numOfDot % 2 == 0)
            {
                locationX = ((numOfDot - 2) / 2) * distanceBetweenTwoDot + distanceBetweenTwoDot / 2;
            }
            else
            {
                locationX = ((numOfDot - 1) / 2) * distanceBetweenTwoDot;
            }
            locationX = locationX * -1;

            for (int i = 0; i < numOfDot; i++)
            {
                GameObject dot = Instantiate(dotPrefab);
                dot.transform.SetParent(dotGroupTransform, false);
                dot.GetComponent<RectTransform>().localPosition = new Vector3(locationX + (i * distanceBetweenTwoDot), 0, 0);
            }
        }

        public void ChangeCurrentAdsCenter(int index)
        {
            popupController.OnShowAds(dictIndexBundleId[index]);
        }

        /// <summary>
        /// Reset runs first; ClickAds works from the controller's own state, not from the slides.
        /// </summary>
        public void OpenGame(string bundleid)
        {
            Reset();
            popupController.ClickAds(bundleid);
        }

        public void Close()
        {
            Reset();
            popupController.CloseAds();
        }

        public void Reset()
        {
            // Destroys every slide and dot and clears the index map, leaving the item ready for
            // the next SetItem.
            int numChild = contentRectTransform.childCount;
            for (int i = numChild - 1; i >= 0; i--)
            {
                Destroy(contentRectTransform.GetChild(i).gameObject);
            }
            int numDot = dotGroupTransform.childCount;
            for (int i = numDot - 1; i >= 0; i--)
            {
                Destroy(dotGroupTransform.GetChild(i).gameObject);
            }
            dictIndexBundleId.Clear();
        }
    }
}
