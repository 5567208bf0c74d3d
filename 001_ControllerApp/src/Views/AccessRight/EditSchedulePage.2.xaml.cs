/*
 * Loads the page layout, then shows Content1 and DeleteButton2 and hides Content2 and
 * DeleteButton1.
 */
using ControllerApp.ViewModels.AccessRight;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.AccessRight
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSchedulePage : ContentPage
    {
        public EditSchedulePage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates these named controls.
            Content1.IsVisible = true;
            DeleteButton1.IsVisible = false;
            Content2.IsVisible = false;
            DeleteButton2.IsVisible = true;
        }
    }
}
