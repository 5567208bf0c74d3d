/*
 * Groups tabbed page view model that adds nothing to its base and passes the dialogs and optional
 * logger straight through.
 */
using Acr.UserDialogs;
using ControllerApp.ViewModels.Base;
using Serilog;

namespace ControllerApp.ViewModels.Groups
{
    public class GroupsTabbedPageViewModel : BaseTabbedViewModel
    {
        public GroupsTabbedPageViewModel(IUserDialogs dialogs, ILogger logger = null) : base(dialogs, logger)
        {
        }
    }
}
