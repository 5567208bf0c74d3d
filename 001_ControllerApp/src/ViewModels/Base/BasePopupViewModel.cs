/*
 * Ties the loader to back-button blocking: showing the loader blocks the back button and hiding it
 * unblocks it, each after the base class has updated IsBusy and the dialog.
 */
using Acr.UserDialogs;
using ControllerApp.Resources;

namespace ControllerApp.ViewModels.Base
{
    public class BasePopupViewModel : EvvirenViewModelBase
    {
        public BasePopupViewModel(IUserDialogs userDialogs)
            : base(userDialogs)
        {
        }

        public override void ShowLoader()
        {
            base.ShowLoader();
            BackButtonBlocked = true;
        }

        public override void HideLoader()
        {
            base.HideLoader();
            BackButtonBlocked = false;
        }
    }
}
