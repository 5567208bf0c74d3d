/*
 * Prism event announcing a deleted access right, with an int payload.
 */
using Prism.Events;

namespace ControllerApp.Events
{
    public class AccessRightDeletedEvent : PubSubEvent<int>
    {
        public AccessRightDeletedEvent() { }
    }
}
