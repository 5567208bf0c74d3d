/*
 * A popup page whose content and behaviour come entirely from its compiled XAML markup.
 */
using ControllerApp.Helpers;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WiFiDirectIosPopup : ControllerApp.Views.Base.BasePopupPage
    {
        public WiFiDirectIosPopup()
        {
            // Loads the markup; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
