/*
 * Backs an add/edit popup with a required text entry and an optional description. Initialize takes
 * an AddEditUserAccessPopupOptions from the navigation parameters to prefill both fields and to
 * supply the validation message and callback. OK checks the entry, hands both values to the
 * callback, then closes the popup. Cancel only closes it. Both commands are disabled while IsBusy
 * is set.
 */
using Acr.UserDialogs;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Prism.Commands;
using Prism.Navigation;

namespace ControllerApp.ViewModels.Popups
{
    public class AddEditUserAccessRightPopupViewModel : BasePopupViewModel
    {
        private readonly INavigationService _navigationService;

        public AddEditUserAccessRightPopupViewModel(INavigationService navigationService, IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Held from Initialize so that OnOk can read the validation message and the callback
        /// later.
        /// </summary>
        private AddEditUserAccessPopupOptions _options;
        
        private string _entryText;
        public string EntryText
        {
            get => _entryText;
            set => SetProperty(ref _entryText, value);
        }
        
        private string _entryDescriptionText;
        public string EntryDescriptionText
        {
            get => _entryDescriptionText;
            set => SetProperty(ref _entryDescriptionText, value);
        }
        
        private DelegateCommand _okCommand;
        public DelegateCommand OkCommand =>
            _okCommand ?? (_okCommand = new DelegateCommand(OnOk, () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// An empty or null EntryText sets ErrorText and returns, leaving the popup open. The
        /// finally block still hides the loader on that early return.
        /// </summary>
        private async void OnOk()
        {
            try
            {
                ShowLoader();
                if (string.IsNullOrEmpty(EntryText))
                {
                    ErrorText = _options?.RequiredValidationMessage;
                    return;
                }
                
                // The callback runs before GoBackAsync, so the caller gets the values while the
                // popup is still on the stack.
                _options.Callback?.Invoke(EntryText, EntryDescriptionText);
                await _navigationService.GoBackAsync();
            }
            finally
            {
                HideLoader();
            }
        }
        
        private DelegateCommand _cancelCommand;
        public DelegateCommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new DelegateCommand(OnCancel, () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Closes the popup without calling the callback, so the caller receives no values.
        /// </summary>
        private async void OnCancel()
        {
            try
            {
                ShowLoader();
                await _navigationService.GoBackAsync();
            }
            finally
            {
                HideLoader();
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // If the options key is absent, the entries keep their defaults and _options stays
            // unset.
            if (parameters.TryGetValue(nameof(AddEditUserAccessPopupOptions), out _options))
            {
                EntryText = _options.EntryText;
                EntryDescriptionText = _options.EntryDescriptionText;
            }
        }
    }
}
