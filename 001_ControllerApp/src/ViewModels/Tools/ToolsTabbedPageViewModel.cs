/*
 * View model for a tabbed tools page that adds nothing to its base class beyond passing along the
 * dialog service and an optional logger.
 */
using Acr.UserDialogs;
using ControllerApp.ViewModels.Base;
using Serilog;

namespace ControllerApp.ViewModels.Tools
{
    public class ToolsTabbedPageViewModel : EvvirenViewModelBase
    {
        public ToolsTabbedPageViewModel(IUserDialogs userDialogs, ILogger logger = null) 
            : base(userDialogs, logger)
        {
        }
    }
}
