/*
 * Json.NET maps the payload's key "1" to GroupId and key "2" to ListAdData.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ALLATRO.Sdk.Services.Ads
{
    public class MoreGameResponse
    {
        [JsonProperty("1")]
        public string GroupId { get; set; }
        [JsonProperty("2")]
        public List<MoreGameData> ListAdData { get; set; }
    }
}
