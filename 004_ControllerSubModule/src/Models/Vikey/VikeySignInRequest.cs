/*
 * Key sign-in body: the key number as an unsigned integer, with its password.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models.Vikey {
    public class VikeySignInRequest {
        [JsonProperty( "key" )]
        public uint Key { get; set; }

        [JsonProperty( "password" )]
        public string Password { get; set; }
    }
}
