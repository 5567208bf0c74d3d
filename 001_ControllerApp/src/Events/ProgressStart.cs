/*
 * Prism event that starts progress and carries a uint value.
 */
using Prism.Events;

namespace ControllerApp.Events
{
    public class ProgressStart : PubSubEvent<uint> { }
}
