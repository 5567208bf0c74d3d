/*
 * Raw master card bytes and whether master card protection is enabled.
 */
namespace ControllerApp.Models.Controller
{
    public class MasterCardProtection
    {
        public byte[] MasterCard { get; set; }
        public bool Enabled { get; set; }
    }
}
