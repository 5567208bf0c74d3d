/*
 * Code-behind for a XAML popup whose constructor only loads its markup and adds no behavior.
 */
using ControllerApp.ViewModels.Popups;

namespace ControllerApp.Views.Popups
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ManualCardInputPopup
    {
        public ManualCardInputPopup()
        {
            // Builds the compiled XAML content; without this call, elements named in the markup
            // stay null.
            InitializeComponent();
        }
    }
}
