/*
 * Time settings for a controller: a GMT offset, the current time, a 16-bit interval and an NTP
 * server address.
 */
using System;

namespace ControllerApp.Models.Controller
{
    public class ControllerTime
    {
        public int Gmt { get; set; }
        public DateTimeOffset Time { get; set; }
        public Int16 Interval { get; set; }
        public string NtpAddress { get; set; }
    }
}
