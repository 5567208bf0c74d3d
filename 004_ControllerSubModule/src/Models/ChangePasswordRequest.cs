/*
 * JSON body for a password change, sending the new password, its confirmation and the current
 * password.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models {
    public class ChangePasswordRequest {
        [JsonProperty( "password" )]
        public string NewPassword { get; set; }

        [JsonProperty( "passconf" )]
        public string ConfirmPassword { get; set; }

        [JsonProperty( "current_password" )]
        public string OldPassword { get; set; }
    }
}
