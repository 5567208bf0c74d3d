/*
 * Code-behind for a XAML-defined page; the constructor only loads the compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerSelectionPage : ContentPage
    {
        public PickerSelectionPage()
        {
            InitializeComponent();
        }
    }
}
