/*
 * Shows a popup list of string options, sized to at most five rows, and half the popup's width
 * less a margin. Tapping a row passes that row's string to the optional callback and then closes
 * the popup.
 */
using System;
using System.Collections.Generic;
using XamBasePacket.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPopup : PopupPage
    {
        private readonly Action<string> _callback;
        public string SelectedFilter;

        public FilterPopup(List<SelectableItem<string>> items, Action<string> callback = null)
        {
            InitializeComponent();
            _callback = callback;
            FilterList.ItemsSource = items;
            // Each row counts as RowHeight plus one. With RowHeight 40, three items give 123 and
            // eight give 205, so scrolling starts past five rows.
            FilterList.HeightRequest = items.Count > 5 ? 5 * (FilterList.RowHeight + 1) : items.Count * (FilterList.RowHeight + 1);
        }

        private void FilterList_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            _callback?.Invoke(((SelectableItem<string>)e.Item).Item);
            PopupNavigation.Instance.RemovePageAsync(this);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // A 440-wide popup gives a 200-wide list.
            FilterList.WidthRequest = width / 2.2;
            base.OnSizeAllocated(width, height);
        }
    }
}
