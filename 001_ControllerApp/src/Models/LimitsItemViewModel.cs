using Prism.Mvvm;

namespace ControllerApp.Models
{
    /// <summary>
    /// One row of resource use: a resource name with its available and used counts.
    /// </summary>
    public class LimitsItemViewModel : BindableBase
    {
        private string _resource;
        /// <summary>
        /// Gets/sets resource name.
        /// </summary>
        public string Resource
        {
            get => _resource;
            set => SetProperty(ref _resource, value);
        }

        private int _available;
        /// <summary>
        /// Gets/sets available resource count.
        /// </summary>
        public int Available 
        {
            get => _available;
            set => SetProperty(ref _available, value);
        }

        private int _used;
        /// <summary>
        /// Gets/sets used resource count.
        /// </summary>
        public int Used
        {
            get => _used;
            set => SetProperty(ref _used, value);
        }
    }
}
