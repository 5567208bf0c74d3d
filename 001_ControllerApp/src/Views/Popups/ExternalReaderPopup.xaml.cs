/*
 * Lists every AccessMode value in a popup; tapping one hands it to the optional callback, then
 * closes the popup.
 */
using System;
using System.Linq;
using ControllerApp.Entities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalReaderPopup
    {
        private readonly Action<AccessMode> _callback;
        public ExternalReaderPopup(Action<AccessMode> callback = null)
        {
            InitializeComponent();
            _callback = callback;

            var data = Enum.GetValues(typeof(AccessMode)).Cast<AccessMode>().ToList();
            Items.ItemsSource = data;
            Items.ItemTapped += ItemsOnItemTapped;
            // Sizes the list to hold every row without scrolling, allowing three extra units per
            // row.
            Items.HeightRequest = (Items.RowHeight + 3) * data.Count;
        }
        private void ItemsOnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // With no callback, a tap only closes the popup.
            _callback?.Invoke((AccessMode)e.Item);
            PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
