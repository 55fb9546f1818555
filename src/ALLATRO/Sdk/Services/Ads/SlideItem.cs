using UnityEngine;
using UnityEngine.UI;

namespace ALLATRO.Sdk.Services.Ads
{
    /// <summary>
    /// One slide of the full-screen popup: the ad's image, and the reward beside the coin.
    /// </summary>
    public class SlideItem : MonoBehaviour
    {
        public Image image;
        public Image coin;
        public Text txtReward;

        public void SetItem(string bundleId, Sprite sprite, Sprite spriteCoin, int reward)
        {
            image.sprite = sprite;
            coin.sprite = spriteCoin;
            txtReward.text = reward.ToString();
        }
    }
}
