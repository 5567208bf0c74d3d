/*
 * Network configuration of a controller: IP, mask, gateway and DNS as strings, ports, Wi-Fi mode
 * and SSID hiding, the cloud endpoint and id, and restart and Protocol485 flags.
 */
namespace ControllerApp.Models.Controller
{
    public class NetworkSettings
    {
        public bool Cloud { get; set; }

        public string Ip { get; set; }

        public string Mask { get; set; }

        public string Gate { get; set; }

        public string Dns { get; set; }

        public bool HideSsid { get; set; }

        public bool Restart { get; set; }

        public int WiFiMode { get; set; }

        public int Port { get; set; }

        public int CloudPort { get; set; }

        public int CloudId { get; set; }

        public string CloudIp { get; set; }


        public bool Protocol485 { get; set; }
    }
}
