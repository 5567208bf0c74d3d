/*
 * Per-account resource limits, returned under "resource" with the usual status and error fields.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models.Evviren {
    public class LimitsResponse : WebApiData {
        [JsonProperty( "resource" )]
        public LimitsDto Resource { get; set; }
    }

    public class LimitsDto {
        [JsonProperty( "max_cards" )]
        public int MaxCards { get; set; }
        [JsonProperty( "max_devices" )]
        public int MaxDevices { get; set; }
        [JsonProperty( "max_keys_per_user" )]
        public int MaxKeysPerUser { get; set; }
        [JsonProperty( "max_virtual_keys" )]
        public int MaxVirtualKeys { get; set; }
        /// <summary>
        /// Bound from the JSON key "max_right", not from the property name.
        /// </summary>
        [JsonProperty( "max_right" )]
        public int MaxAccessRights { get; set; }
    }
}
