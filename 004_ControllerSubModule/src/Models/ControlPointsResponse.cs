/*
 * Responses that list control points with a key value, and responses that give online status per
 * device serial.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ControllerSubModule.Models {
    public class ControlPointsResponse : WebApiData {
        [JsonProperty( "controlpoints" )]
        public IEnumerable<ControlPointDto> ControlPoints { get; set; }

        [JsonProperty( "v_key" )]
        public uint RawViKey { get; set; }
    }

    public class ControlPointsStatusResponse : WebApiData {
        [JsonProperty( "devices" )]
        public IEnumerable<ControlPointStatus> ControlPointStatuses { get; set; }
    }

    public class ControlPointStatus {
        [JsonProperty( "device_serial" )]
        public uint DeviceSerial { get; set; }

        /// <summary>
        /// An integer rather than a bool, so any state codes beyond 0 and 1 pass through unchanged.
        /// </summary>
        [JsonProperty( "online" )]
        public int Online { get; set; }
    }
}
