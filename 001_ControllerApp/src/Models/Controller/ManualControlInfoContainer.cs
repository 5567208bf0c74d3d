/*
 * Wraps the manual control mode together with a voltage text and a signal strength value.
 */
namespace ControllerApp.Models.Controller
{
    public class ManualControlInfoContainer
    {
        public ManualControlInfo Mode { get; set; }
        public string Voltage { get; set; }
        public int Rssi { get; set; }
    }
}
