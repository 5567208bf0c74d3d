/*
 * Code-behind for a XAML ContentPage that only loads its markup-declared layout.
 */
using ControllerApp.ViewModels.Base;
using ControllerApp.ViewModels.ControlPoint;
using Prism.Commands;
using Xamarin.Forms;
using Prism.Navigation;

namespace ControllerApp.Views.ControlPoint
{
    public partial class RouterInfoPage : ContentPage
    {
        public RouterInfoPage()
        {
            // Creates the XAML-declared controls, so it must run before any are used.
            InitializeComponent();
        }
    }
}
