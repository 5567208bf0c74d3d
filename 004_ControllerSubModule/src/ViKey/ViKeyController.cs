/*
 * Describes one controller by name, serial number, location and protocol flag.
 */
namespace ControllerSubModule.ViKey
{
    public class ViKeyController
    {
        public string Name { get; set; }

        public int SerialNumber { get; set; }

        public bool IsProtocol485 { get; set; }

        /// <summary>
        /// Stays null when no master serial is set.
        /// </summary>
        public int? MasterSerialNumber { get; set; }

        public string Location { get; set; }
    }
}
