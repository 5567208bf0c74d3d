/*
 * Code-behind for a tabbed settings page, built on StyledTabbedPage, whose XAML is compiled at
 * build time.
 */
using System.ComponentModel;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Settings;
using ControllerApp.Views.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Settings
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsTabbedPage : StyledTabbedPage
    {
        public SettingsTabbedPage()
        {
            // Loads the compiled XAML tree, so named elements are set only after this call.
            InitializeComponent();
        }
    }
}
