/*
 * A Xamarin.Forms content page whose code only loads its XAML-defined layout when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Navigation;
using Prism.AppModel;
using Prism.Services;
using Prism.Events;
using Prism.Ioc;

using Acr.UserDialogs;

namespace ControllerApp.Views.KeyUsers
{
    public partial class KeyUserDetailPage : ContentPage
    {
        public KeyUserDetailPage()
        {
            // Builds the controls declared in the XAML, so they exist before anything touches
            // them.
            InitializeComponent();
        }
    }
}
