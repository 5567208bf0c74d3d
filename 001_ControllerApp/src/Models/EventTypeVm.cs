/*
 * Wraps an EventType code as a selectable bindable item, named by that code's text resource.
 */
using ControllerApp.Entities;
using ControllerApp.Extensions;

namespace ControllerApp.Models
{
    /// <summary>
    /// Represents event type.
    /// </summary>
    public class EventTypeVm : BaseTypeBindableBase<EventType>
    {
        public EventTypeVm(EventType type)
            : base(type, type.ToTextResource()) { }
    }
}
