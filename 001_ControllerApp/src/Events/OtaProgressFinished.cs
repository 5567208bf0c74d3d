/*
 * Prism event with no payload, marking that Ota progress finished.
 */
using Prism.Events;

namespace ControllerApp.Events
{
    public class OtaProgressFinished : PubSubEvent { }
}
