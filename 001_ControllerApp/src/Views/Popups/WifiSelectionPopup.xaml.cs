/*
 * Code-behind for a popup listing Wi-Fi networks: tapping a row or checking its radio button marks
 * that network selected and clears every entry whose Name differs, while a separate button toggles
 * masking of the password entry. Selection lives on the list's view models, not on the controls.
 */
using System;
using ControllerApp.Controls.ImageSources;
using ControllerApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WifiSelectionPopup
    {
        public WifiSelectionPopup()
        {
            InitializeComponent();
        }
        
        private void WifiList_OnItemTapped(object? sender, ItemTappedEventArgs e)
        {
            if (e.Item is not WiFiViewModel viewModel)
                return;
            viewModel.IsSelected = true;

            // Matching is by Name, so entries sharing the selected Name stay selected too.
            foreach (WiFiViewModel wiFiViewModel in WifiList.ItemsSource)
                if (wiFiViewModel.Name != viewModel.Name)
                    wiFiViewModel.IsSelected = false;
        }

        private void RadioButton_OnCheckedChanged(object? sender, EventArg<bool> e)
        {
            // Unchecked events are dropped, so clearing the other entries below does not trigger
            // further clearing passes.
            if (sender is not Controls.RadioButton.RadioButton radioButton ||
                radioButton.BindingContext is not WiFiViewModel viewModel ||
                e.Data == false)
                return;

            viewModel.IsSelected = e.Data;

            foreach (WiFiViewModel wiFiViewModel in WifiList.ItemsSource)
                if(wiFiViewModel.Name != viewModel.Name)
                    wiFiViewModel.IsSelected = false;
        }

        private void ShowHidePassword(object? sender, EventArgs e)
        {
            if(sender is not ImageButton imageButton)
                return;
            
            // The icon is chosen from the masking state before the flip on the next statement, so
            // it must run first.
            imageButton.Source = PasswordEntry.IsPassword 
                ? new FontAwesomeImageSource { Glyph = "\uF070", Color = ColorsHelper.PrimaryColor }
                : new FontAwesomeImageSource { Glyph = "\uF06E", Color = ColorsHelper.PrimaryColor };

            PasswordEntry.IsPassword = !PasswordEntry.IsPassword;
        }
    }
}
