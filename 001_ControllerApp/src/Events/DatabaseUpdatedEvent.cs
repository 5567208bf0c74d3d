/*
 * Prism event with no payload, published when the database was updated.
 */
using Prism.Events;

namespace ControllerApp.Events
{
    public class DatabaseUpdatedEvent : PubSubEvent
    {
        public DatabaseUpdatedEvent() { }
    }
}
