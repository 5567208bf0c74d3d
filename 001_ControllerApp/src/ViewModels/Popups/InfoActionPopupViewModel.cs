/*
 * Shows a two-button confirmation popup configured by an InfoActionOptions object from the
 * navigation parameters. After the popup closes, it reports the user's choice through the options'
 * callback: true for the action button and false for cancel.
 */
using ControllerApp.ViewModels.Base;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using Acr.UserDialogs;
using ControllerApp.Helpers;
using ControllerApp.Resources;
using ControllerApp.Views.Popups;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Popups
{
    public class InfoActionPopupViewModel : BasePopupViewModel
    {
        private InfoActionOptions _options;
        private readonly INavigationService _navigationService;
        private FormattedString _text;
        private FormattedString _title;
        private string _acceptText;
        private string _cancelText;
        private DelegateCommand _actionCommand;
        private DelegateCommand _cancelCommand;

        public InfoActionPopupViewModel(INavigationService navigationService, IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
        }

        #region --- Public Properties ---

        public FormattedString Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public FormattedString Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string AcceptText
        {
            get => _acceptText;
            set => SetProperty(ref _acceptText, value);
        }

        public string CancelText
        {
            get => _cancelText;
            set => SetProperty(ref _cancelText, value);
        }

        #endregion

        #region --- Commands ---
        
        public DelegateCommand ActionCommand =>
            _actionCommand ?? (_actionCommand = new DelegateCommand(OnAction,
                    () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// The callback runs only after back-navigation completes, so the caller reacts once the
        /// popup is gone. A null Callback is skipped.
        /// </summary>
        private async void OnAction()
        {
            await _navigationService.GoBackAsync();
            _options.Callback?.Invoke(true);
        }

        public DelegateCommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new DelegateCommand(OnCancel,
                    () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        private async void OnCancel()
        {
            await _navigationService.GoBackAsync();
            _options.Callback?.Invoke(false);
        }
        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The options are required. Without them Initialize throws, and the commands would
            // have no callback to call.
            if (!parameters.TryGetValue(nameof(InfoActionOptions), out _options))
            {
                throw new NullReferenceException(nameof(InfoActionOptions));
            }

            // The displayed texts are copied once at initialization; later changes to the options
            // object are not reflected.
            Title = _options.Title;
            Text = _options.Text;
            AcceptText = _options.ActionButtonText;
            CancelText = _options.CancelButtonText;
        }
        #endregion
    }
}
