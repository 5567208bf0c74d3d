/*
 * Code-behind for a Xamarin.Forms page whose whole layout is declared in XAML, which is compiled
 * at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ControllerApp.Resources;
using ControllerApp.Constants;

namespace ControllerApp.Views.Settings
{
#pragma warning disable 1591
    [XamlCompilation(XamlCompilationOptions.Compile)]
#pragma warning restore 1591  
    public partial class CloudSettingsPage : ContentPage
    {
        public CloudSettingsPage()
        {
            // Builds the XAML-declared controls, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
