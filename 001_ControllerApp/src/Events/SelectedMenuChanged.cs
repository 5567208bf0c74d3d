/*
 * Prism event carrying an int for the newly selected menu entry.
 */
using Prism.Events;

namespace ControllerApp.Events
{
    public class SelectedMenuChanged : PubSubEvent<int>
    {
        public SelectedMenuChanged() { }
    }
}
