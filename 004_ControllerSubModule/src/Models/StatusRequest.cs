/*
 * Device serials sent as strings under "devices_id".
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models {
    public class StatusRequest {
        [JsonProperty( "devices_id" )]
        public string[] DevicesSerials { get; set; }
    }
}
