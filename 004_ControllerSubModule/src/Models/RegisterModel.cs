/*
 * Registration body: email, code, password and its confirmation, a terms flag and an optional
 * country.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models {
    public class RegisterModel {
        [JsonProperty( "email" )]
        public string Email { get; set; }

        [JsonProperty( "code" )]
        public string Code { get; set; }

        [JsonProperty( "password" )]
        public string Password { get; set; }

        [JsonProperty( "passconf" )]
        public string ConfirmPassword { get; set; }

        /// <summary>
        /// Sent as an integer, not a boolean.
        /// </summary>
        [JsonProperty( "terms" )]
        public int Terms { get; set; }

        [JsonProperty( "country_id" )]
        public int? CountryId { get; set; }
    }
}
