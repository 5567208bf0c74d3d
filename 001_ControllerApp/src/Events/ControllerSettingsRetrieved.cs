/*
 * Prism event carrying the ControllerSettings read from a controller.
 */
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using Prism.Events;

namespace ControllerApp.Events
{
    public class ControllerSettingsRetrieved : PubSubEvent<ControllerSettings>
    {
        public ControllerSettingsRetrieved() { }
    }
}
