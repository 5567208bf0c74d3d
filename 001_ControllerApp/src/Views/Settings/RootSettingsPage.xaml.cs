/*
 * Settings page that hands its logger and dialog service to the confirm-quit base, then loads its
 * XAML layout.
 */
using Acr.UserDialogs;
using Serilog;
using ControllerApp.Views.Base;

namespace ControllerApp.Views.Settings
{
    public partial class RootSettingsPage : ConfirmQuitBasePage
    {
        /// <summary>
        /// The base constructor takes the logger first, so the two parameters are passed in swapped
        /// order.
        /// </summary>
        public RootSettingsPage(IUserDialogs userDialogs, ILogger logger)
            : base(logger, userDialogs)
        {
            InitializeComponent();
        }
    }
}
