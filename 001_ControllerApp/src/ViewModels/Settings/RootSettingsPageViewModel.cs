/*
 * Backs the root settings screen. SelectCommand sends an option to the cloud settings page, the
 * database maintenance page or log sending, and HelpCommand shows an RFID help popup.
 * CardCopyProtection mirrors the stored card protection setting and runs OnToggleCardProtection
 * when it changes. AccountState reads Online only when both the settings service and this view
 * model report cloud mode. It is re-raised on initialize, on each navigation to the page and after
 * credentials are entered. Logs are zipped by the logger, then shared as a file or emailed with
 * app and device details, depending on the environment.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerSubModule.Logger;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Settings
{
    public partial class RootSettingsPageViewModel : BasicSettingsPageViewModel
    {
        #region -- Private variables --

        private readonly IControllerTcpService _controllerTcpService;
        private readonly IControlPointService _controlPointService;
        private readonly IMapper _mapper;
        private readonly IUserDialogs _userDialogs;
        private readonly IEmailService _emailService;

        private DelegateCommand<SettingsPageOption?> _selectCommand;
        private DelegateCommand<AdditionalFeaturesHelpOptions?> _helpCommand;
        private DelegateCommand _toggleCardProtectionCommand;
        /// <summary>
        /// Backing field that Initialize writes directly to load the stored value without running
        /// the change callback.
        /// </summary>
        private bool _cardCopyProtection;

        #endregion -- Private variables --

        #region -- Constructor --

        public RootSettingsPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialog,
            IWebApiService webApiService,
            IAppSettingsService appSettingsService,
            IApiEvvirenLimitsProvider limitsProvider,
            IEvvirenDbContextFactory dataContext,
            IEventAggregator eventAggregator,
            IControlPointService controlPointService,
            IControllerTcpService controllerTcpService,
            IMapper mapper,
            IUserDialogs userDialogs,
            IEmailService emailService) :
            base(navigationService, pageDialog, webApiService, appSettingsService, limitsProvider, dataContext,
                eventAggregator, userDialogs)
        {
            _controlPointService = controlPointService;
            _controllerTcpService = controllerTcpService;
            _mapper = mapper;
            _userDialogs = userDialogs;
            _emailService = emailService;
        }
        #endregion -- Constructor --

        #region -- Public properties --

        /// <summary>
        /// Created on first access. It is disabled while IsBusy is set, and OnSelect sets it, so a
        /// second option cannot start while one is running.
        /// </summary>
        public DelegateCommand<SettingsPageOption?> SelectCommand =>
            _selectCommand ??
            (_selectCommand = new DelegateCommand<SettingsPageOption?>(
                OnSelect,
                arg => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// async void because it is the command's handler. The finally clears IsBusy even on a null
        /// argument or a throw. An unlisted option throws ArgumentOutOfRangeException, and nothing
        /// here catches it, so it leaves the method.
        /// </summary>
        private async void OnSelect(SettingsPageOption? arg)
        {
            try
            {
                IsBusy = true;

                if (!arg.HasValue) return;

                switch (arg.Value)
                {
                    case SettingsPageOption.CloudAccount:

                        await NavigationService.NavigateAsync("CloudSettingsPage");

                        break;

                    case SettingsPageOption.DbMaintain:
                        await NavigationService.NavigateAsync("DatabaseMaintainPage");
                        break;

                    case SettingsPageOption.SendLogs:
                        // SendLogs catches and logs its own errors, so this case returns normally
                        // to the finally.
                        await SendLogs();
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(arg), arg, null);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand<AdditionalFeaturesHelpOptions?> HelpCommand =>
            _helpCommand ??
            (_helpCommand = new DelegateCommand<AdditionalFeaturesHelpOptions?>(
                    OnHelp,
                    arg => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// IsBusy is not set here; OnRfidHelp sets it. Only the RFID option is handled, and any
        /// other non-null value throws ArgumentOutOfRangeException.
        /// </summary>
        private async void OnHelp(AdditionalFeaturesHelpOptions? arg)
        {
            if (!arg.HasValue) return;
            switch (arg)
            {
                case AdditionalFeaturesHelpOptions.Rfid:
                    await OnRfidHelp();
                    break;


                default:
                    throw new ArgumentOutOfRangeException(nameof(arg), arg, null);
            }
        }

        private async Task OnRfidHelp()
        {
            try
            {
                LogMethodStarted(nameof(OnRfidHelp));

                IsBusy = true;

                // The popup gets a title and a formatted body: the description followed by a blank
                // line, then the default label in bold, then the protection mode text. Those last
                // two fall back to an empty string when the resource is null.
                await NavigationService.NavigateAsync("HelpPopup",
                    ("Title", AppResource.RFIDWorkMode),
                    ("Content", new FormattedString
                    {
                        Spans =
                        {
                            new Span {Text = AppResource.RFIDDescription+"\n\n"},
                            new Span {Text = (AppResource.RFIDDefaultLabel ?? ""), FontAttributes = FontAttributes.Bold},
                            new Span {Text = (AppResource.ProtectionModeOn ?? "")},
                        }
                    }));
            }
            catch (Exception exception)
            {
                LogError(exception);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded(nameof(OnRfidHelp));
            }
        }

        public DelegateCommand ToggleCardProtectionCommand =>
            _toggleCardProtectionCommand ?? (_toggleCardProtectionCommand =
                new DelegateCommand(OnToggleCardProtection, () => !IsBusy)
                    .ObservesProperty(() => IsBusy));

        public bool CardCopyProtection
        {
            get => _cardCopyProtection;
            // SetProperty runs OnToggleCardProtection only when the new value differs from the
            // current one.
            set => SetProperty(ref _cardCopyProtection, value, OnToggleCardProtection);
        }

        public string AccountState => AppSettingsService.IsCloud && IsCloud ? AppResource.Online : AppResource.Offline;

        /// <summary>
        /// True only when the app runs in the development environment.
        /// </summary>
        public bool IsDevOption => Constants.Constants.AppEnvironment == ApplicationEnvironment.Development;

        #endregion -- Public properties --

        #region -- Overrides --

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Raised on every arrival, so the Online/Offline text is re-read from the current
            // settings service state.
            RaisePropertyChanged(nameof(AccountState));
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Assigning the field instead of the property skips SetProperty's callback, so loading
            // the stored value does not run OnToggleCardProtection. The change notification is
            // then raised by hand.
            _cardCopyProtection = AppSettingsService.CardProtection;
            RaisePropertyChanged(nameof(CardCopyProtection));

            // Cloud mode is on exactly when an email is stored. It is written to both the settings
            // service and this view model, the two values that AccountState combines.
            AppSettingsService.IsCloud = IsCloud = !string.IsNullOrEmpty(AppSettingsService.Email);
            RaisePropertyChanged(nameof(AccountState));

            // The base initialization runs only after these values are set.
            base.Initialize(parameters);
        }

        protected override void OnCredentialsEntered(bool isCloud)
        {
            base.OnCredentialsEntered(isCloud);
            // Refreshes AccountState after the base class has handled the entered credentials.
            RaisePropertyChanged(nameof(AccountState));
        }

        #endregion -- Overrides --

        #region -- Private helpers --

        private async Task SendLogs()
        {
            try
            {
                // Without internet access an error toast is shown and nothing is sent.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    LogEvent("Send logs failed, no internet");
                    _userDialogs.ShowErrorToast(ControllerSubModule.Resources.ErrorResource.NoInternet);
                    return;
                }

                // Where logs are available, the user chooses between sharing the zip file and
                // emailing it. Otherwise they only confirm, and the logs go to the default
                // address.
                if (Constants.Constants.AppEnvironment.IsLogsAvailabe())
                {
                    var method =
                        await PageDialogService.DisplayActionSheetAsync(AppResource.ChooseLogsShareMethod,
                            AppResource.Cancel, null,
                            AppResource.ViaShare, AppResource.ViaEmail);

                    // A dismissed sheet gives null or empty and Cancel gives the cancel label;
                    // both end the method here.
                    if (string.IsNullOrEmpty(method) || method == AppResource.Cancel) return;

                    if (method == AppResource.ViaShare)
                    {
                        await ShareLogs();
                        return;
                    }

                    var email = await Application.Current.MainPage.DisplayPromptAsync(
                        AppResource.EnterEmail,
                        string.Format(AppResource.LogsShareViaEmailNote, "bugreports@vendor.example"),
                        "OK", "Cancel", "name@mail.example", -1, Keyboard.Email);

                    // Null means the prompt was cancelled. An empty entry is accepted and falls
                    // back to the default address.
                    if (email == null) return;

                    await ShareViaEmail(string.IsNullOrEmpty(email) ? "bugreports@vendor.example" : email);

                    // The success toast shows only after SendEmailAsync returns. Any exception
                    // skips it and is logged by the catch below.
                    _userDialogs.ShowSuccessToast(AppResource.LogsSentSuccessfully);

                    return;
                }

                // Returns without sending when the user picks Cancel in the confirmation.
                if (!await PageDialogService.DisplayAlertAsync(
                    AppResource.ConfirmAction,
                    AppResource.ShareLogsMessage,
                    AppResource.Ok, AppResource.Cancel))
                    return;

                await ShareViaEmail("bugreports@vendor.example");

                _userDialogs.ShowSuccessToast(AppResource.LogsSentSuccessfully);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        private async Task ShareLogs()
        {
            var logFilePath = await PrepareLogs();

            // Hands the zip file path to the system share sheet through Xamarin.Essentials.
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = "Logs",
                File = new ShareFile(logFilePath)
            });
            
        }

        private async Task ShareViaEmail(string email = "bugreports@vendor.example")
        {
            // The body lists the app version, build and device details, one per line. The subject
            // carries the local DateTime.Now.
            var messageBody = $"AppVersion: {AppInfo.VersionString}\n" +
                              $"Build: {AppInfo.BuildString}\n" +
                              $"Idiom: {DeviceInfo.Idiom}\n" +
                              $"Manufacturer: {DeviceInfo.Manufacturer}\n" +
                              $"Platform: {DeviceInfo.Platform}\n" +
                              $"Name: {DeviceInfo.Name}\n" +
                              $"DeviceVersion: {DeviceInfo.VersionString}\n";

            // PrepareLogs is awaited while the call's arguments are built, so the logs are zipped
            // at that point and the result is passed as the last argument.
            await _emailService.SendEmailAsync(email, $"EVVIREN Lite Log report {DateTime.Now}",
                "Logs attached\n" + messageBody, await PrepareLogs());
        }

        private Task<string> PrepareLogs()
        {
            // Zipping runs synchronously and the result is wrapped in a completed task. ShareLogs
            // uses that result as a file path.
            return Task.FromResult(Logger.GetZippedLogs());
        }

        #endregion -- Private helpers --
    }
}
