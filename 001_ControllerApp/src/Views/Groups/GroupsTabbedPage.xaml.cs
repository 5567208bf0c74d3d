/*
 * Builds the groups tabbed page from its compiled XAML and hands the dialog service and logger to
 * the base page, which takes them in reverse order.
 */
using Acr.UserDialogs;
using ControllerApp.Helpers;
using ControllerApp.Views.Base;
using Serilog;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

using ControllerApp.Resources;

namespace ControllerApp.Views.Groups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsTabbedPage : ConfirmQuitTabbedPage
    {
        public GroupsTabbedPage(IUserDialogs userDialogs, ILogger logger) : base(logger, userDialogs)
        {
            // Loads the page content declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
