/*
 * Holds one popup ad set: its id, group id, ad entries and a sprite map keyed by bundle id that
 * FullPopupController fills as images arrive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALLATRO.Sdk.Services.Ads
{
    public class FullPopupData
    {
        public FullPopupData(int id, string groupId, List<PopupData> listAdData)
        {
            Id = id;
            GroupId = groupId;
            ListAdData = listAdData;
            DictSprite = new Dictionary<string, Sprite>();
        }

        public int Id { get; set; }
        public string GroupId { get; set; }
        public List<PopupData> ListAdData { get; set; }
        public Dictionary<string, Sprite> DictSprite { get; set; }

        /// <summary>
        /// Linear search returning the first entry with this bundle id, or null when none matches.
        /// </summary>
        public PopupData GetPopupDataByBundleId(string bundleId)
        {
            for (int i = 0; i < ListAdData.Count; i++)
            {
                if (ListAdData[i].BundleId.Equals(bundleId))
                {
                    return ListAdData[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True once any one image has loaded, not all, so a partly loaded set can show with just
        /// its loaded slides.
        /// </summary>
        public bool IsAdLoaded()
        {
            if (DictSprite.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
