/*
 * Prism event carrying the ControllerException raised when a controller's online task failed.
 */
using ControllerApp.Models;
using ControllerSubModule.Device;
using Prism.Events;

namespace ControllerApp.Events
{
    public class ControllerOnlineTaskFailed : PubSubEvent<ControllerException>
    {
        public ControllerOnlineTaskFailed() { }
    }
}
