using ControllerApp.Interfaces;
using Prism.Mvvm;

namespace ControllerApp.Models
{
    /// <summary>
    /// Location area view model.
    /// </summary>
    public class LocationVm : EntityViewModel<Entities.Location>, ISwipeItem
    {
        /// <summary>
        /// Location name.
        /// </summary>
        private string _name;

        /// <summary>
        /// Gets/sets location ID.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets/sets location name.
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Swipe state for the list row; it raises no change notification.
        /// </summary>
        public bool IsSwiped { get; set; }
    }
}
