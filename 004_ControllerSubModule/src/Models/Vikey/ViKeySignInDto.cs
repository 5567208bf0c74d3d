/*
 * Key sign-in result. It reuses the user settings, key and control point models, adding a token.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ControllerSubModule.Models.Vikey {
    public class ViKeySignInDto {
        [JsonProperty( "token" )]
        public string Token { get; set; }

        [JsonProperty( "settings" )]
        public SettingsModel Settings { get; set; }

        [JsonProperty( "key" )]
        public KeyModel Key { get; set; }

        [JsonProperty( "controlpoints" )]
        public IList<ControlPointDto> ControlPoints { get; set; }
    }
}
