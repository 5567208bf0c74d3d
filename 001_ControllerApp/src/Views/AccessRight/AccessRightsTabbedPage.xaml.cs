/*
 * A tabbed page whose only behaviour beyond its base class is loading its XAML-defined layout.
 */
using Acr.UserDialogs;
using ControllerApp.Helpers;
using ControllerApp.Resources;
using ControllerApp.Views.Base;
using Serilog;

namespace ControllerApp.Views.AccessRight
{
    public partial class AccessRightsTabbedPage : ConfirmQuitTabbedPage
    {
        /// <summary>
        /// The base constructor takes the logger first, the reverse of this constructor's order.
        /// InitializeComponent then builds the content declared in the XAML.
        /// </summary>
        public AccessRightsTabbedPage(IUserDialogs userDialogs, ILogger logger) : base(logger, userDialogs) => InitializeComponent();
    }
}
