/*
 * Code-behind for a compiled-XAML page whose constructor only builds the content declared in its
 * markup through InitializeComponent.
 */
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ControllerApp.ViewModels.Settings;

namespace ControllerApp.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackupSettingsPage : ContentPage
    { 
        public BackupSettingsPage()
        {
            InitializeComponent();
        }
    }
}
