/*
 * Prism event carrying updated report settings together with a bool flag.
 */
using ControllerApp.Entities;
using ControllerApp.Models;
using Prism.Events;

namespace ControllerApp.Events
{
    public class ReportSettingsUpdated : PubSubEvent<(ReportSettingsVm, bool)>
    {
        public ReportSettingsUpdated() { }
    }
}
