/*
 * Prism event carrying the control point whose online task started.
 */
using ControllerApp.Models;
using Prism.Events;

namespace ControllerApp.Events
{
    public class ControllerOnlineTaskStarted : PubSubEvent<ControlPointVm>
    {
        public ControllerOnlineTaskStarted() { }
    }
}
