using ControllerApp.Interfaces;
using Xamarin.Forms;
using XamBasePacket.Models;
using MenuItem = XamBasePacket.Models.MenuItem;

namespace ControllerApp.Models
{
    /// <summary>
    /// Представление элемента для списка элементов боковой панели
    /// </summary>
    public class ControllerMenuVm : MenuItem
    {
		/// <summary>
		/// Can this item be selected?
		/// </summary>
		private bool _selectable = true;

		/// <summary>
		/// Can this item be selected?
		/// </summary>
		public bool Selectable 
		{
			get => _selectable;
			set => SetProperty(ref _selectable, value);
		}

		/// <summary>
		/// Отображать отступ слева?
		/// </summary>
		private bool _hasLeftMargin;

		/// <summary>
		/// Display margin on the left?
		/// </summary>
		public bool HasLeftMargin
        {
			get => _hasLeftMargin;
			// SpaceFromLeft is computed, so its change is raised by hand whenever HasLeftMargin
			// changes.
			set => SetProperty(ref _hasLeftMargin, value, () => RaisePropertyChanged(nameof(SpaceFromLeft)));
        }
        /// <summary>
        ///Отступ слева
        /// </summary>
        public GridLength SpaceFromLeft => HasLeftMargin ? new GridLength(20) : new GridLength(0);
        /// <summary>
        /// Разделитель
        /// </summary>
        private bool _separator;

		/// <summary>
		/// Separator
		/// </summary>
		public bool Separator
		{
			get => _separator;
			set => SetProperty(ref _separator, value);
		}

        /// <summary>
		/// Occupied?
		/// </summary>
		private bool _isBusy;
		public bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		}

		public ControllerMenuVm()
        {
            // Items start enabled; clear IsEnabled to grey an item out.
            this.IsEnabled = true;
        }
    }
}
