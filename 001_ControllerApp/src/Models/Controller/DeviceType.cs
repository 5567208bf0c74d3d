/*
 * Device models numbered 1 to 4, each with a Description attribute; the LRE2RS485 description
 * keeps a hyphen that its identifier cannot.
 */
using System.ComponentModel;

namespace ControllerApp.Models.Controller
{
    public enum DeviceType
    {
        [Description("LRM2CRS")]
        LRM2CRS = 1,
        [Description("LR2CBS")]
        LR2CBS = 2,
        [Description("LRM2RS")]
        LRM2RS = 3,
        [Description("LR-E2RS485")]
        LRE2RS485 = 4,
    }
}
