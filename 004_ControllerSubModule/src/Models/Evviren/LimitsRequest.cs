/*
 * JSON body with integer counts for cards, devices and rights.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models.Evviren {
    public class LimitsRequest {
        [JsonProperty( "cards" )]
        public int Cards { get; set; }
        [JsonProperty( "devices" )]
        public int Devices { get; set; }
        [JsonProperty( "right" )]
        public int Right { get; set; }
    }
}
