/*
 * Bindable holder for one link between an access rights group, a user and a control point, with
 * the point's two IDs, its view model and swipe state.
 */
using ControllerApp.Interfaces;
using Prism.Mvvm;

namespace ControllerApp.Models
{
    /// <summary>
    /// Binding between keys and control points.
    /// </summary>
    public class KeyAccessBindControlPointVm : BindableBase, ISwipeItem
    {
        public int Id { get; set; }

        public int KeyUserAccessRightsId { get; set; }

        public int UserId { get; set; }

        public int ControlPointId { get; set; }

        public int ControlPointInternalId { get; set; }

        public ControlPointVm ControlPoint { get; set; }

        public bool IsSwiped { get; set; }
    }
}
