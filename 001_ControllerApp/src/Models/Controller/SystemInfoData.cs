/*
 * System info holding cloud and DHCP flags, the IP address, mask and gateway, and sender and
 * recipient values.
 */
using System;
using System.Net;

namespace ControllerApp.Models.Controller
{
    public class SystemInfoData
    {
        public bool IsCloud { get; set; }
        public bool Dhcp { get; set; }
        public IPAddress Ip { get; set; }
        public IPAddress Mask { get; set; }
        public IPAddress Gate { get; set; }
        public UInt32 Sender { get; set; }
        public UInt32 Recipient { get; set; }

        /// <summary>
        /// Lets the object stand in for a UInt32: it yields Sender, or 0 when the object is null.
        /// </summary>
        public static implicit operator UInt32(SystemInfoData d) => d?.Sender ?? 0;
    }
}
