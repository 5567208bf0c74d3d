/*
 * Request data pairing an IP address and an interval in seconds with an OTAAction.
 */
using System;

namespace ControllerApp.Models.Controller
{
    public class OTAControllerData
    {
        public string IpAddress { get; set; }
        public int IntervalInSeconds { get; set; }
        public OTAAction Action { get; set; }
    }
}
