/*
 * Work mode selection page that reuses the radio-selection base unchanged. It passes the base an
 * empty string and a separator style that shows row separators only on Android, and adds no
 * behaviour of its own.
 */
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.ControlPoint
{
    public class WorkModePageViewModel : RadioSelectionViewModelBase<WorkMode, WorkModeVm>
    {
        public WorkModePageViewModel(
            INavigationService navigationService,
            IMapper mapper,
            IUserDialogs dialogs) :
            base(navigationService,
                mapper,
                dialogs,
                "",
                Device.RuntimePlatform == Device.Android
                    ? SeparatorVisibility.Default
                    : SeparatorVisibility.None)
        {
        }
    }
}
