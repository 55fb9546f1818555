using Newtonsoft.Json;

namespace ALLATRO.Sdk.Services.Ads
{
    /// <summary>
    /// One ad of the more-games list; short JSON keys as in MoreGameResponse.
    /// </summary>
    public class MoreGameData
    {
        [JsonProperty("1")]
        public string GetId { get; set; }
        [JsonProperty("2")]
        public string BundleId { get; set; }
        [JsonProperty("3")]
        public string Name { get; set; }
        [JsonProperty("4")]
        public string IconUrl { get; set; }
        [JsonProperty("5")]
        public int Reward { get; set; }
        [JsonProperty("6")]
        public string StoreUrl { get; set; }
    }
}
