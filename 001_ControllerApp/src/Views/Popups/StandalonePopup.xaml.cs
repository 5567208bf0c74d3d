/*
 * Popup page whose content comes entirely from its XAML, compiled at build time.
 */
using ControllerApp.Views.Base;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandalonePopup : BasePopupPage
    {
        public StandalonePopup()
        {
            // Builds the XAML-declared layout onto this page.
            InitializeComponent();
        }
    }
}
