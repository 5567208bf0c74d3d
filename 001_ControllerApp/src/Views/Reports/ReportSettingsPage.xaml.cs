/*
 * Code-behind for a Xamarin.Forms page whose content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportSettingsPage : ContentPage
    {
        public ReportSettingsPage()
        {
            // Builds the XAML content; named elements are usable only afterwards.
            InitializeComponent();
        }
    }
}
