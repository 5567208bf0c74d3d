/*
 * Reuses the registration page inside the controller wizard. A completed registration shows a
 * success toast and replaces the sign-up page with WizardPage1. The skip command goes to
 * WizardPage1 without registering.
 */
using AutoMapper;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Authorization;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;

namespace ControllerApp.ViewModels.ControllerWizard
{
    public class WizardSignUpPageViewModel : RegisterPageViewModel
    {
        public WizardSignUpPageViewModel(INavigationService navigationService,
            IAppSettingsService appSettings,
            IPageDialogService pageDialogService,
            IMapper autoMapper,
            IWebApiService webApiService,
            IUserDialogs userDialogs
        ) : base(navigationService, appSettings, pageDialogService, autoMapper, webApiService, userDialogs)
        {
        }

        /// <summary>
        /// Created lazily on first access; the command is disabled while IsBusy is true and
        /// re-evaluated when IsBusy changes.
        /// </summary>
        private ICommand _skipCommand;
        public ICommand SkipCommand =>
            _skipCommand ?? (_skipCommand = new DelegateCommand(OnSkip, () => !IsBusy).ObservesProperty(() => IsBusy));

        private async void OnSkip()
        {
            try
            {
                ShowLoader();
                // This is a plain relative push, so the sign-up page stays in the stack below
                // WizardPage1. The loader is hidden even if navigation throws, but the exception
                // is not caught here.
                await NavigationService.NavigateAsync("WizardPage1");
            }
            finally
            {
                HideLoader();
            }
        }

        protected override async Task FinishRegistration()
        {
            UserDialogs.ShowSuccessToast(AppResource.RegistrationSuccessful);
            // The "../" prefix removes this page before WizardPage1 is pushed, so the sign-up page
            // is no longer in the stack below WizardPage1.
            await NavigationService.NavigateAsync("../WizardPage1");
        }
    }
}
