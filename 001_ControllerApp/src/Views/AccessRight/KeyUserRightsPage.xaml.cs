/*
 * Code-behind for a compiled XAML page that adds no logic beyond loading its markup.
 */
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.Views.Cells;
using Prism.Mvvm;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.AccessRight
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeyUserRightsPage
    {
        public KeyUserRightsPage()
        {
            // Builds the controls declared in the XAML; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
