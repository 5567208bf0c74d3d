/*
 * Prism event carrying a ReportVm added to the online monitor.
 */
using ControllerApp.Models;
using Prism.Events;

namespace ControllerApp.Events
{
    public class OnlineMonitorItemAdded : Prism.Events.PubSubEvent<ReportVm>
    {
        public OnlineMonitorItemAdded() { }
    }
}
