/*
 * Prism event with no payload, signalling that access rights changed.
 */
namespace ControllerApp.Events
{
    public class AccessRightsChangedEvent : Prism.Events.PubSubEvent
    {
        public AccessRightsChangedEvent() { }
    }
}
