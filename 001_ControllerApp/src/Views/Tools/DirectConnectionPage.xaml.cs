/*
 * Code-behind for a XAML-compiled page that gets its Serilog logger from the global service
 * locator.
 */
using ControllerApp.Views.Base;
using Serilog;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Tools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DirectConnectionPage : BaseEvvirenPage
    {
        public DirectConnectionPage() : base(CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>())
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
