/*
 * Prism event carrying the key user view model that was updated.
 */
using ControllerApp.Models;
using Prism.Events;

namespace ControllerApp.Events
{
    public class KeyUserUpdatedEvent : PubSubEvent<KeyUserVm>
    {
        public KeyUserUpdatedEvent() { }
    }
}
