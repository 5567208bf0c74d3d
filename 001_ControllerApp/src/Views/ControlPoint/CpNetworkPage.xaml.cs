/*
 * Code-behind for a page compiled from XAML, whose constructor only loads that markup.
 */
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.ControlPoint
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CpNetworkPage
    {
        public CpNetworkPage()
        {
            InitializeComponent();
        }
    }
}
