/*
 * Prism event carrying the KeyAccessScheduleVm that was updated.
 */
using ControllerApp.Models;
using Prism.Events;

namespace ControllerApp.Events
{
    public class ScheduleUpdateEvent : PubSubEvent<KeyAccessScheduleVm>
    {
        public ScheduleUpdateEvent() { }
    }
}
