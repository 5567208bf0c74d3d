/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Tools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualControlPage : ContentPage
    {
        public ManualControlPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
