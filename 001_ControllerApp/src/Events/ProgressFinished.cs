/*
 * Prism event with no payload, marking that a progress operation finished.
 */
using Prism.Events;

namespace ControllerApp.Events
{
    public class ProgressFinished : PubSubEvent { }
}
