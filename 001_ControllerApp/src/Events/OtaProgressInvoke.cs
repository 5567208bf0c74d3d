/*
 * Prism event with no payload that invokes Ota progress.
 */
using Prism.Events;

namespace ControllerApp.Events
{
    public class OtaProgressInvoke : PubSubEvent { }
}
