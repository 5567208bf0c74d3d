/*
 * Code-behind for a compiled-XAML tabbed page that hands its injected logger and dialog service to
 * its base class, which takes them in reverse order.
 */
using Acr.UserDialogs;
using ControllerApp.Helpers;
using ControllerApp.Resources;
using ControllerApp.Views.Base;
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Tools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToolsTabbedPage : ConfirmQuitTabbedPage
    {
        public ToolsTabbedPage(IUserDialogs userDialogs, ILogger logger)
            : base(logger, userDialogs)
        {
            InitializeComponent();
        }
    }
}
