using Newtonsoft.Json;

namespace ALLATRO.Sdk.Services.Ads
{
    /// <summary>
    /// One ad of a full-screen popup set; short JSON keys as in MoreGameResponse.
    /// </summary>
    public class PopupData
    {
        [JsonProperty("1")]
        public string GetId { get; set; }
        [JsonProperty("2")]
        public string BundleId { get; set; }
        [JsonProperty("3")]
        public string ImgUrl { get; set; }
        [JsonProperty("4")]
        public int Reward { get; set; }
        [JsonProperty("5")]
        public string StoreUrl { get; set; }
    }
}
