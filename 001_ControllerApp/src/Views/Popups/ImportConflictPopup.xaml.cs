/*
 * Popup page code-behind whose constructor only builds its layout from XAML compiled at build
 * time.
 */
using ControllerApp.Constants;
using ControllerApp.ViewModels.Popups;
using Prism.Unity;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportConflictPopup : Base.BasePopupPage
    {
        public ImportConflictPopup()
        {
            // Creates the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
