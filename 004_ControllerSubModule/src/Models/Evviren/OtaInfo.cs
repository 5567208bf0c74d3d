/*
 * OTA update details: a description plus a URL and an IP as strings.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models.Evviren {
    public class OtaInfo {
        [JsonProperty( "description" )]
        public string Description { get; set; }
        [JsonProperty( "url" )]
        public string Url { get; set; }
        [JsonProperty( "ip" )]
        public string Ip { get; set; }
    }
}
