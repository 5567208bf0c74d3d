/*
 * Tabbed settings container view model that only forwards the dialogs service and an optional
 * logger to BaseTabbedViewModel.
 */
using Acr.UserDialogs;
using ControllerApp.ViewModels.Base;
using Serilog;

namespace ControllerApp.ViewModels.Settings
{
    public class SettingsTabbedPageViewModel : BaseTabbedViewModel
    {
        public SettingsTabbedPageViewModel(IUserDialogs dialogs, ILogger logger = null) : base(dialogs, logger)
        {
        }
    }
}
