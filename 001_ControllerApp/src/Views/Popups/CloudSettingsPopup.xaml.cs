/*
 * Code-behind for a popup that loads its compiled markup and lets the user toggle whether the
 * password field hides its text.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CloudSettingsPopup
    {
        public CloudSettingsPopup()
        {
            InitializeComponent();
        }

        private void ShowHidePassword(object sender, EventArgs e)
        {
            // Each call inverts the current state, so repeated taps alternate between masked and
            // visible.
            PasswordEntry.IsPassword = !PasswordEntry.IsPassword;
        }
    }
}
