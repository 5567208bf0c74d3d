/*
 * Prism event carrying a control point whose direct-connection state changed.
 */
using ControllerApp.Models;
using Prism.Events;

namespace ControllerApp.Events
{
    public class ControllerDirectStateChangedEvent : PubSubEvent<ControlPointVm>
    {
        public ControllerDirectStateChangedEvent() { }
    }
}
