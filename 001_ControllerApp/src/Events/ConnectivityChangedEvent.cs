/*
 * Prism event carrying a bool when network connectivity changes.
 */
using Prism.Events;

namespace ControllerApp.Events
{
    public class ConnectivityChangedEvent : PubSubEvent<bool>
    {
        public ConnectivityChangedEvent() { }
    }
}
