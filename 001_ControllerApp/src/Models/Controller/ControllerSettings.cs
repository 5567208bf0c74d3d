/*
 * Settings record for a controller: work, access and relay modes, relay timings, on/off switches
 * for sensors and features, and LED color, form and level.
 */
using ControllerApp.Entities;
using Xamarin.Forms;

namespace ControllerApp.Models.Controller
{
    public class ControllerSettings
    {
        public WorkMode WorkModeCode { get; set; }
        public AccessMode AccessModeCode { get; set; }
        public RelayMode RelayModeCode { get; set; }
        public bool LockMode { get; set; }
        public int RelayDelayTime { get; set; }
        public int RelayImpulseTime { get; set; }
        public bool DoorSensor { get; set; }
        public bool Tamper { get; set; }
        public bool Buzzer { get; set; }
        public bool EntryReader { get; set; }
        public bool DoorBreakAlarm { get; set; }
        public Color Color { get; set; }
        public LedForm LedForm { get; set; }
        public int ColorLevel { get; set; }
        public bool Antipassback { get; set; }
        public bool RevertedByteOrder { get; set; }
        /// <summary>
        /// Starts as true, unlike the other switches, which keep the bool default of false.
        /// </summary>
        public bool SecurityMode { get; set; } = true;
    }
}
