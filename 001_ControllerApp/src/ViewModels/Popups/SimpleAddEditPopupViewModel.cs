/*
 * Runs a one-field add/edit popup. Initialize requires SimpleAddEditOptions and copies its title,
 * description, initial text and placeholder into bound properties. OK rejects empty input. It then
 * either awaits the options' TaskCallback on the thread pool and closes only on success, or calls
 * the plain Callback and closes. Cancel closes without calling any callback. CanNavigate refuses
 * navigation away while IsBusy is true.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Popups
{
    public class SimpleAddEditPopupViewModel : BasePopupViewModel, IConfirmNavigation
    {
        /// <summary>
        /// Assigned in Initialize and read by OnOk for the validation message and the callbacks.
        /// </summary>
        private SimpleAddEditOptions _options;
        private readonly INavigationService _navigationService;
        private FormattedString _title;
        private FormattedString _description;
        private string _entryText;
        private string _placeholder;
        private Keyboard _keyboard;
        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;

        public SimpleAddEditPopupViewModel(INavigationService navigationService,
            IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
        }

        public FormattedString Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public FormattedString Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string EntryText
        {
            get => _entryText;
            set => SetProperty(ref _entryText, value);
        }

        public string Placeholder
        {
            get => _placeholder;
            set => SetProperty(ref _placeholder, value);
        }

        public Keyboard Keyboard
        {
            get => _keyboard;
            set => SetProperty(ref _keyboard, value);
        }

        public DelegateCommand OkCommand => _okCommand ?? (_okCommand = new DelegateCommand(OnOk,
            () =>
            {
                return !IsBusy;
            }).ObservesProperty(() => IsBusy));

        /// <summary>
        /// ShowLoader and HideLoader bracket the whole handler; the finally block runs on every
        /// return path.
        /// </summary>
        private async void OnOk()
        {
            try
            {
                ShowLoader();

                // Null or "" fails, but whitespace such as " " passes, because IsNullOrEmpty does
                // not trim.
                if (string.IsNullOrEmpty(EntryText))
                {
                    ErrorText = _options?.RequiredValidationMessage;
                    return;
                }

                // When a TaskCallback is given, it takes priority and Callback is never invoked.
                if (_options.TaskCallback != null)
                {
                    var res = await Task.Run(() =>
                        _options.TaskCallback.Invoke(EntryText)); // Another thread because of the HTTP task

                    // On failure the popup stays open and shows the result's ErrorMessage so the
                    // user can retry.
                    if (res.IsSuccess)
                    {
                        await _navigationService.GoBackAsync();
                    }
                    else
                    {
                        ErrorText = res.ErrorMessage;
                    }

                    return;
                }

                // With no Callback, OK just closes and the entered text goes nowhere.
                _options?.Callback?.Invoke(EntryText);

                await _navigationService.GoBackAsync();
            }
            finally
            {
                HideLoader();
            }
        }

        public DelegateCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(OnCancel,
            () =>
            {
                return !IsBusy;
            }).ObservesProperty(() => IsBusy));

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
            // The parameter key is the type name, "SimpleAddEditOptions"; a missing or mistyped
            // entry throws here.
            if (!parameters.TryGetValue(nameof(SimpleAddEditOptions), out _options))
            {
                throw new NullReferenceException(nameof(SimpleAddEditOptions));
            }

            Title = _options.FormattedTitle;
            Description = _options.FormattedDescription;
            EntryText = _options.EntryText;
            Placeholder = _options.EntryPlaceholder;
        }


        /// <summary>
        /// Prism calls this before leaving the popup; returning false while busy keeps it open.
        /// </summary>
        public bool CanNavigate(INavigationParameters parameters)
        {
            return !IsBusy;
        }
    }
}
