/*
 * Xamarin.Forms page whose content is built from its XAML by InitializeComponent.
 */
using Xamarin.Forms;

namespace ControllerApp.Views.ControlPoint
{
    public partial class CpInfoPage : ContentPage
    {
        public CpInfoPage()
        {
            this.InitializeComponent();
        }
    }
}
