/*
 * Prism event carrying the new page title as a string.
 */
using Prism.Events;

namespace ControllerApp.Events
{
    public class PageTitleUpdatedEvent:PubSubEvent<string>
    {
        public PageTitleUpdatedEvent() { }
    }
}
