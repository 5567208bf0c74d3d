/*
 * Code-behind for a compiled-XAML settings page that handles events raised from its markup by
 * moving focus to one of three named pickers.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasicSettingsPage : ContentPage
    {
        public BasicSettingsPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Event handler wired in the markup; the sender and event arguments are ignored, and each
        /// handler focuses only its own picker.
        /// </summary>
        void TimePickerFocus(object sender, System.EventArgs e)
        {
            TimeFormatsPicker.Focus();
        }
        void DateFormatFocus(object sender, System.EventArgs e)
        {
            DateFormatsPicker.Focus();
        }

        void LanguageFocus(object sender, System.EventArgs e)
        {
            LanguagePicker.Focus();
        }
    }
}
