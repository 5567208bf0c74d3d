/*
 * Xamarin.Forms page whose layout comes entirely from its XAML, which is compiled at build time.
 */
using ControllerApp.ViewModels.ControlPoint;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.ControlPoint
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CpExtendedPage : ContentPage
    {
        public CpExtendedPage()
        {
            // Builds the XAML-declared controls, so named elements are null until this runs.
            InitializeComponent();
        }
    }
}
