/*
 * Lets the user choose between two lock modes and returns the choice to the previous page.
 * OnNavigatedTo reads optional UserTitle and IsNormalLock parameters. LockCommand parses its
 * string argument as a bool to set IsNormalLock. SubmitCommand goes back with IsNormalLock as a
 * parameter, but only once a choice exists. Both commands are disabled while IsBusy.
 */
using Acr.UserDialogs;
using ControllerApp.Models;
using ControllerApp.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using ControllerApp.Extensions;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.ControlPoint
{
    public class LockModePageViewModel : EvvirenViewModelBase
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Null means no mode has been chosen yet; OnSubmit does not navigate while it is null.
        /// </summary>
        private bool? _isNormalLock;
		private string _userTitle;
		private DelegateCommand<string> _lockCommand;
		private DelegateCommand _submitCommand;

		public LockModePageViewModel(
            INavigationService navigationService,
            IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
        }
		
        public bool? IsNormalLock
		{
			get => _isNormalLock;
			set => SetProperty(ref _isNormalLock, value);
		}

        public string UserTitle
		{
			get => _userTitle;
			set => SetProperty(ref _userTitle, value);
		}
        
        /// <summary>
        /// ObservesProperty re-evaluates can-execute when IsBusy changes; OnIsBusyChanged also
        /// raises it explicitly.
        /// </summary>
        public DelegateCommand<string> LockCommand => _lockCommand ??
                                                      (_lockCommand = new DelegateCommand<string>(
	                                                      OnLock,
	                                                      (arg) => !IsBusy)
                                                          .ObservesProperty(() => IsBusy));

        private void OnLock(string normalLock)
        {
            try
            {
                LogMethodStarted();

                // bool.TryParse accepts "true" or "false" in any letter case; any other argument,
                // such as "1" or null, leaves IsNormalLock unchanged.
                if (bool.TryParse(normalLock, out var value))
                {
                    IsNormalLock = value;
                }
            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                LogMethodEnded();
            }
        }

		public DelegateCommand SubmitCommand => _submitCommand ??
                                                (_submitCommand = new DelegateCommand(
                                                    OnSubmit,
                                                 () => !IsBusy)
                                                    .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Async void: every exception is caught here, and IsBusy is reset in finally only after
        /// the back navigation has been awaited.
        /// </summary>
        private async void OnSubmit()
        {
            try
            {
                IsBusy = true;
                LogMethodStarted();
                if (IsNormalLock != null)
                {
                    // For example, a true value gives the string "IsNormalLock=True", which the
                    // previous page receives under the IsNormalLock key.
                    var param = new NavigationParameters($"{nameof(IsNormalLock)}={IsNormalLock}");
                    await _navigationService.GoBackAsync(param);
                }

            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue(nameof(UserTitle), out string title))
            {
                UserTitle = title;
            }
            // When the parameter is missing, the current choice is kept.
            if (parameters.TryGetValue(nameof(IsNormalLock), out bool isNormalLock))
            {
                IsNormalLock = isNormalLock;
            }
            base.OnNavigatedTo(parameters);
        }

        protected override void OnIsBusyChanged()
		{
			SubmitCommand.RaiseCanExecuteChanged();
			LockCommand.RaiseCanExecuteChanged();
			base.OnIsBusyChanged();
		}
    }
}
