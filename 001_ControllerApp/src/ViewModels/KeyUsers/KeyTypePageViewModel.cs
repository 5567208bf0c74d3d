/*
 * Binds the KeyType entity and KeyTypeVm model to the shared radio-selection base, with the
 * key-user resource title and no list separators; the key user detail page navigates here to
 * choose a key type.
 */
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Forms;

namespace  ControllerApp.ViewModels.KeyUsers
{
    public class KeyTypePageViewModel : RadioSelectionViewModelBase<KeyType,Models.KeyTypeVm>
    {
        public KeyTypePageViewModel(INavigationService navigationService, 
            IMapper mapper,
            IUserDialogs dialogs) : base(navigationService,mapper,dialogs, Resources.AppResource.KeyUser,SeparatorVisibility.None)
        {
           
        }
    }
}
