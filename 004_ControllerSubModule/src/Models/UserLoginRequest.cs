using Newtonsoft.Json;

namespace ControllerSubModule.Models {
    /// <summary>
    /// Login request model
    /// </summary>
    public class UserLoginRequest {
        /// <summary>
        /// email
        /// </summary>
        [JsonProperty( "email" )]
        public string Email { get; set; }

        /// <summary>
        /// password
        /// </summary>
        [JsonProperty( "password" )]
        public string Password { get; set; }
    }
}
