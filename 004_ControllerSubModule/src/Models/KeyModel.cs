/*
 * Key data returned by the API, with its status, numeric value, password and error code.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models {
    public class KeyModel : IErrorCodeData {
        [JsonProperty( "status" )]
        public bool Status { get; set; }

        [JsonProperty( "value" )]
        public uint Value { get; set; }

        [JsonProperty( "password" )]
        public string Password { get; set; }

        [JsonProperty( "error" )]
        public ErrorCodes Error { get; set; }
    }

    /// <summary>
    /// Wrapper for userdata response
    /// </summary>
    public class KeyModelContainer {
        /// <summary>
        /// No JsonProperty is set here, so Newtonsoft binds this to a key named "Key", matching
        /// names case-insensitively.
        /// </summary>
        public KeyModel Key { get; set; }
    }
}
