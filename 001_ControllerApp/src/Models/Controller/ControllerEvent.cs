/*
 * Event data types: one timestamped controller event with its source, an event argument carrying a
 * batch of events for one controller id, and an optional date range for requesting events.
 */
using System;

namespace ControllerApp.Models.Controller
{
    public class ControllerEvent
    {
        public DateTimeOffset EventTime { get; set; }
        public ControllerEventType Event { get; set; }
        public int EventSource { get; set; }
    }

    public class OnlineMessageEventArg : EventArgs
    {
        public ControllerEvent[]? Event { get; set; }
        public int ControllerId { get; set; }

        public OnlineMessageEventArg(int controllerId, ControllerEvent[] eventItem)
        {
            ControllerId = controllerId;
            Event = eventItem;
        }
    }

    public class ControllerEventRequest
    {
        public DateTimeOffset? DateFrom { get; set; }
        public DateTimeOffset? DateTo { get; set; }
    }
}
