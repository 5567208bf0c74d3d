/*
 * Prism event carrying a bool about whether cloud credentials are valid.
 */
using Prism.Events;

namespace ControllerApp.Events
{
    public class CloudCredentialsValidEvent : PubSubEvent<bool>
    {
        public CloudCredentialsValidEvent() { }
    }
}
