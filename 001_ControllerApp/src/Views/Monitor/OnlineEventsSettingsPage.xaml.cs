using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Monitor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlineEventsSettingsPage : ContentPage
    {
        /// <summary>
        /// Markup is compiled at build time, so bad bindings fail the build.
        /// </summary>
        public OnlineEventsSettingsPage()
        {
            InitializeComponent();
        }
    }
}
