/*
 * User profile, server settings and key data that come back together. Members without JsonProperty
 * bind by property name, which Newtonsoft matches case-insensitively when reading. SettingsModel
 * and KeyModel are also used by the key sign-in response.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models {
    public class UserResponse {
        public UserModel User { get; set; }
        public SettingsModel Settings { get; set; }
        public KeyModel Key { get; set; }
    }

    public class UserModel {
        [JsonProperty( "user_id" )]
        public int UserId { get; set; }

        /// <summary>
        /// Null when the JSON has no country ID.
        /// </summary>
        [JsonProperty( "country_id" )]
        public int? CountryId { get; set; }

        public string Country { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string City { get; set; }
        public string Name { get; set; }

        [JsonProperty( "remote_id" )]
        public int RemoteId { get; set; }

        public string CompanyName { get; set; }
        public bool Subscription { get; set; }
        public string Token { get; set; }
    }

    public class SettingsModel {
        [JsonProperty( "wan_ip" )]
        public string CloudIp { get; set; }

        /// <summary>
        /// Bound from "srv_port", alongside the address taken from "wan_ip".
        /// </summary>
        [JsonProperty( "srv_port" )]
        public int Port { get; set; }
    }
}
