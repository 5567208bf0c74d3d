/*
 * Gathers controller settings, network settings and memory info with the Wi-Fi station and
 * access-point names and passwords into one result object.
 */
namespace ControllerApp.Models.Controller
{
    public class FullControllerResponse
    {
        public ControllerSettings ControllerSettings { get; set; }
        public NetworkSettings NetworkSettings { get; set; }
        public MemoryInfo MemoryInfo { get; set; }
        public string WiFiSSid { get; set; }
        public string WiFiPassword { get; set; }
        public string APSSid { get; set; }
        public string APPassword { get; set; }
    }
}
