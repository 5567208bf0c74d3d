/*
 * Code-behind for a compiled XAML page whose constructor only loads the page's markup through
 * InitializeComponent.
 */
using ControllerApp.ViewModels.AccessRight;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.AccessRight
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulersPage : ContentPage
    {
        public SchedulersPage()
        {
            InitializeComponent();
        }
    }
}
