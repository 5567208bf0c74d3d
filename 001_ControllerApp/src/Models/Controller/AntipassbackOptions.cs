/*
 * Pairs an anti-passback mode with an optional time span; both are set on construction and stay
 * writable.
 */
using System;

namespace ControllerApp.Models.Controller
{
    public class AntipassbackOptions
    {
        public AntipassbackOptions(APBMode mode, TimeSpan? time)
        {
            Mode = mode;
            Time = time;
        }

        public APBMode Mode { get; set; }
        public TimeSpan? Time { get; set; }
    }
}
