/*
 * Prism event carrying an updated control point together with a CpViewModelBase view model.
 */
using ControllerApp.Models;
using ControllerApp.ViewModels.ControlPoint;
using Prism.Events;

namespace ControllerApp.Events
{
    public class ControlPointUpdated : PubSubEvent<(ControlPointVm, CpViewModelBase)>
    {
        public ControlPointUpdated() { }
    }
}
