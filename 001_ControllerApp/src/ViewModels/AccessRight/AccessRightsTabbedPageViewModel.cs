/*
 * Defines an empty view model for the access rights tabbed page that only forwards the dialog
 * service to its base class.
 */
using Acr.UserDialogs;
using ControllerApp.ViewModels.Base;

namespace ControllerApp.ViewModels.AccessRight
{
    public class AccessRightsTabbedPageViewModel : EvvirenViewModelBase
    {
        public AccessRightsTabbedPageViewModel(IUserDialogs userDialogs) : base(userDialogs)
        {
        }
    }
}
