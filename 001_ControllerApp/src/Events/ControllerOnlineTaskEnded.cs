/*
 * Prism event carrying the control point whose online task ended.
 */
using ControllerApp.Models;
using Prism.Events;

namespace ControllerApp.Events
{
    public class ControllerOnlineTaskEnded : PubSubEvent<ControlPointVm>
    {
        public ControllerOnlineTaskEnded() { }
    }
}
