/*
 * Builds a page that hands its dialog and logging services to its base page.
 */
using Acr.UserDialogs;
using Serilog;
using ControllerApp.Views.Base;

namespace ControllerApp.Views.KeyUsers
{
    public partial class KeyUsersPage : ConfirmQuitBasePage
    {
        public KeyUsersPage(
            IUserDialogs userDialogs,
            ILogger logger
        )
            : base(logger, userDialogs)
        {
            // Loads the controls declared in this page's XAML markup.
            InitializeComponent();
        }
    }
}
