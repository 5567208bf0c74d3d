/*
 * JSON body sending a model name and version, both as strings.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models.Evviren {
    public class OtaRequest {
        [JsonProperty( "model" )]
        public string Model { get; set; }
        [JsonProperty( "ver" )]
        public string Ver { get; set; }
    }
}
