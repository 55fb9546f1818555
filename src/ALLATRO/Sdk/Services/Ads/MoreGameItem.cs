/*
 * Fills one slot of the more-games panel from a MoreGameData and asks the manager's image loader
 * for the icon, keyed by bundle id. The slot hears every image the loader delivers and keeps only
 * the one whose key matches its current data, so a reused slot ignores the icon of the game it
 * showed before.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALLATRO.Sdk.Services.Ads
{
    /// <summary>
    /// One slot of the more-games panel: the game's name, its icon, and the reward beside the coin.
    /// </summary>
    public class MoreGameItem : MonoBehaviour
    {
        public Text txtName;
        public Image icon;
        public Image coin;
        public Text txtReward;
        public Button button;
        MoreGameData data;
        MoreGameManager manager;

        public void SetItem(MoreGameData data, Sprite spriteCoin, MoreGameManager manager)
        {
            // Subscribes only on the first SetItem, so a reused slot does not add a second
            // handler.
            if (this.manager == null)
            {
                manager.imageLoader.onImageLoaded += OnIconLoaded;
            }
            this.data = data;
            this.manager = manager;
            txtName.text = data.Name;
            coin.sprite = spriteCoin;
            txtReward.text = data.Reward.ToString();
            // Cleared until the new icon arrives, so the old game's icon never shows beside the
            // new name.
            icon.sprite = null;
            manager.imageLoader.GetImage(data.BundleId, data.IconUrl, AdEnums.ImageType.ICON);
        }

        public void SetButton()
        {
            button.onClick.RemoveAllListeners();
            // The lambda reads data when clicked, so a click uses whatever SetItem set last.
            button.onClick.AddListener(() => manager.ClickAd(data.GetId));
        }

        void OnIconLoaded(string bundleId, Sprite sprite)
        {
            if (bundleId == data.BundleId)
            {
                icon.sprite = sprite;
            }
        }
    }
}
