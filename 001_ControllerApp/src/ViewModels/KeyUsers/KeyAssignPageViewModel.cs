/*
 * Lets the user attach one credential to a key user's KeyVm. The credential is a card read live
 * from a controller, a card typed in by facility and number or by serial, a PIN code, or a ViKey
 * fetched from the web API. The KeyVm arrives as a navigation parameter in OnNavigatedTo, and each
 * assign path writes Key, Type and sometimes Representation into that same object, sets one of the
 * CodeAssigned, ViKeyAssigned or PincodeAssigned flags, and navigates back. OnNavigatedFrom hands
 * the object back only when a flag is set. A live card read runs as a task handed to a progress
 * popup; the popup's outcome returns as a navigation parameter and is handled by OnAssigned, which
 * can cancel the read through the shared CancellationTokenSource.
 */
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using ControllerSubModule.Device;
using ControllerSubModule.Models;
using ControllerSubModule.WebApi;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ErrorResource = ControllerSubModule.Resources.ErrorResource;

namespace ControllerApp.ViewModels.KeyUsers
{
    /// <summary>
    /// Implements IDestructible so that Destroy releases the cancellation source when the page is
    /// torn down.
    /// </summary>
    public class KeyAssignPageViewModel : EvvirenViewModelBase, IDestructible
    {
        readonly INavigationService _navigationService;
        readonly IUserDialogs _userDialogs;
        readonly IMapper _mapper;
        readonly IControllerTcpService _controllerTcpService;
        readonly IPageDialogService _pageDialogService;
        readonly IAppSettingsService _appSettingsService;
        readonly IKeyUserService _keyUserService;
        readonly IWebApiService _webApiService;
        readonly IEvvirenDbContextFactory _contextFactory;

        public KeyAssignPageViewModel(INavigationService navigationService, IMapper mapper, IControllerTcpService controllerTcpService,
            IPageDialogService pageDialogService, IAppSettingsService appSettingsService, IKeyUserService keyUserService,
            IWebApiService webApiService, IEvvirenDbContextFactory contextFactory, IUserDialogs userDialogs) : base(userDialogs)
        {
            _navigationService = navigationService;
            _mapper = mapper;
            _controllerTcpService = controllerTcpService;
            _pageDialogService = pageDialogService;
            _appSettingsService = appSettingsService;
            _keyUserService = keyUserService;
            _webApiService = webApiService;
            _contextFactory = contextFactory;
            _userDialogs = userDialogs;
        }

        #region -- Public Properties --

        /// <summary>
        /// The KeyVm passed in by the calling page; it stays null until OnNavigatedTo receives a
        /// "KeyVm" parameter, so every assign path that writes to it depends on that navigation
        /// having happened first.
        /// </summary>
        private KeyVm _key;
        /// <summary>
        /// Created anew by each WaitTask, cancelled by OnAssigned when the user cancels the popup,
        /// and disposed in Destroy; only the latest card read holds a live token.
        /// </summary>
        private CancellationTokenSource _cts;


        List<ControlPointVm> _pickerItems;
        public List<ControlPointVm> PickerItems
        {
            get => _pickerItems;
            set => SetProperty(ref _pickerItems, value);
        }


        ControlPointVm _selectedPickerItem;
        public ControlPointVm SelectedPickerItem
        {
            get => _selectedPickerItem;
            set => SetProperty(ref _selectedPickerItem, value,
                  OnSelectedCPchanged);
        }

        /// <summary>
        /// Stores the chosen control point's Id in app settings so InitializeAsync can restore it
        /// next time. Clearing the picker leaves the saved Id unchanged, and the assign command is
        /// re-evaluated either way.
        /// </summary>
        void OnSelectedCPchanged()
        {
            if (SelectedPickerItem != null)
                _appSettingsService.KeyAssignControlPointSavedId = SelectedPickerItem.Id;

            AssignCodeCommand.RaiseCanExecuteChanged();
        }


        string _userTitle;
        public string UserTitle
        {
            // The getter prefixes the localized key user label, so setting "Reception" reads back
            // as that label, a space and "Reception"; an unset title still yields the label
            // followed by a space.
            get => AppResource.KeyUser + " " + _userTitle;
            set => SetProperty(ref _userTitle, value);
        }

        /// <summary>
        /// The three flags record which kind of credential was assigned during this visit;
        /// OnNavigatedFrom returns _key to the previous page only when one of them is true.
        /// </summary>
        bool _codeAssigned = false;
        public bool CodeAssigned
        {
            get => _codeAssigned;
            set => SetProperty(ref _codeAssigned, value);
        }

        bool _viKeyAssigned = false;
        public bool ViKeyAssigned
        {
            get => _viKeyAssigned;
            set => SetProperty(ref _viKeyAssigned, value);
        }

        bool _pincodeAssigned = false;
        public bool PincodeAssigned
        {
            get => _pincodeAssigned;
            set => SetProperty(ref _pincodeAssigned, value);
        }

        string _pincode;
        public string Pincode
        {
            get => _pincode;
            set => SetProperty(ref _pincode, value);
        }

        UserKeyType _keyType;
        public UserKeyType KeyType
        {
            get => _keyType;
            set => SetProperty(ref _keyType, value);
        }

        /// <summary>
        /// Selects the manual RFID input mode read in OnManualRfid: true means facility plus card
        /// number, false means a card serial number.
        /// </summary>
        bool _isCardCode = true;
        public bool IsCardCode
        {
            get => _isCardCode;
            set => SetProperty(ref _isCardCode, value);
        }

        string _serialNumber;
        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }

        string _facility;
        public string Facility
        {
            get => _facility;
            set => SetProperty(ref _facility, value);
        }

        string _cardNumber;
        public string CardNumber
        {
            get => _cardNumber;
            set => SetProperty(ref _cardNumber, value);
        }

        #endregion

        #region -- Commands --

        DelegateCommand _clearPickerCommand;

        /// <summary>
        /// Like the other commands here, it is disabled while IsBusy is true, so a running
        /// assignment blocks the rest.
        /// </summary>
        public DelegateCommand ClearPickerCommand => _clearPickerCommand ?? (
            _clearPickerCommand = new DelegateCommand(OnClearPicker,
                              () => !IsBusy).ObservesProperty(() => IsBusy));

        void OnClearPicker()
        {
            try
            {
                LogMethodStarted();
                SelectedPickerItem = null;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded();
            }
        }

        DelegateCommand _assignViKeyCommand;

        public DelegateCommand AssignViKeyCommand => _assignViKeyCommand ?? (
            _assignViKeyCommand = new DelegateCommand(OnAssignViKey,
                              () => !IsBusy).ObservesProperty(() => IsBusy));

        /// <summary>
        /// Fetches a ViKey from the web API. It is refused outside cloud mode, an unauthorized
        /// reply shows an authentication error, and any other unsuccessful reply ends here without
        /// a message from this method.
        /// </summary>
        async void OnAssignViKey()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();

                if (!_appSettingsService.IsCloud)
                {
                    _userDialogs.ShowErrorToast(AppResource.CloudRequiredToGenerateViKey);
                    return;
                }

                var response = await _webApiService.GetViKey().WrapTaskWithApiResponse(this);

                if (!response.IsSuccess &&
                    response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayError($"API {AppResource.Authentication_error}");
                    return;
                }

                if (!response.IsSuccess)
                    return;

                // Both the response and its key must pass AuthHelper.HandleAuthResponse; because
                // of short-circuit evaluation the key is only checked when the response check
                // passes.
                var isAuth = AuthHelper.HandleAuthResponse(response.Content, _pageDialogService);

                if (!isAuth || !AuthHelper.HandleAuthResponse(response.Content.Data.Key, _pageDialogService))
                    return;

                // BitConverter lays out the key value in the platform's byte order, and only a
                // four-byte result is accepted; it becomes a six-byte key with 0x00 and 0x01
                // appended, so 0x12345678 on a little-endian device gives 78 56 34 12 00 01.
                var keyBytes = BitConverter.GetBytes(response.Content.Data.Key.Value);

                if(keyBytes.Length == 4)
                {
                    // RawKey keeps the numeric value, Key the six-byte form and AdditionalData the
                    // password from the same response.
                    _key.RawKey = response.Content.Data.Key.Value;
                    var key = new byte[] { keyBytes[0], keyBytes[1], keyBytes[2], keyBytes[3], 0x0, 0x1 };

                    ViKeyAssigned = true;
                    _key.Type = UserKeyType.ViKey;
                    _key.Key = key;
                    _key.AdditionalData = response.Content.Data.Key.Password;

                    // Going back triggers OnNavigatedFrom, which now returns _key because
                    // ViKeyAssigned was set just before.
                    await _navigationService.GoBackAsync();

                    _userDialogs.Toast(new ToastConfig(AppResource.ViKeyAssigned) { BackgroundColor = ColorsHelper.GreenButtonColor });
                }
                else
                {
                    _userDialogs.ShowValidationToast($"{ErrorResource.InvalidViKey}");
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                // The loader is hidden on every exit, including the early returns for cloud mode
                // and failed responses.
                HideLoader();
                LogMethodEnded();
            }
        }

        DelegateCommand _assignCodeCommand;

        /// <summary>
        /// Card reading also needs a picked control point, because WaitTask pings and queries that
        /// control point's controller.
        /// </summary>
        public DelegateCommand AssignCodeCommand => _assignCodeCommand ?? (
            _assignCodeCommand = new DelegateCommand(OnAssignCode,
                              () => !IsBusy && SelectedPickerItem != null)
                              .ObservesProperty(() => IsBusy)
                              .ObservesProperty(() => SelectedPickerItem));

        /// <summary>
        /// WaitTask() is called while the options are built, so the controller ping and card read
        /// start before the popup appears. The popup only shows that running task for up to 15
        /// seconds with a cancel button. Its outcome is not handled here but returns through
        /// OnNavigatedTo as a "ProgressDialogResult" parameter.
        /// </summary>
        void OnAssignCode()
        {
            try
            {
                LogMethodStarted();

                //1 - show progress bar:
                //options for pop up:
                ProgressBarPopupOptions progressBarPopupOptions = new ProgressBarPopupOptions()
                {
                    Title = AppResource.AssignIdCode,
                    Text = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                // SelectedPickerItem is not null here, because the command can
                                // only execute with a picked control point.
                                Text = $"{AppResource.WaitForSwipe}\n"
                            },
                            new Span
                            {
                                Text = $"{AppResource.ControlPointName}: {SelectedPickerItem.Name}",
                                FontAttributes = FontAttributes.Bold
                            }
                        }
                    },
                    ButtonText = AppResource.Cancel,
                    DisplayTime = TimeSpan.FromSeconds(15),

                    //await task to wait while card is scanned:
                    TaskToWait = WaitTask(),
                };

                // The navigation task is not awaited, so this method ends while the popup is still
                // open.
                _navigationService.NavigateAsync("ProgressBarPopup",
                    (nameof(ProgressBarPopupOptions), progressBarPopupOptions));
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Handles the progress popup's outcome: Item1 is the task from WaitTask and Item2 tells
        /// whether the user cancelled or the display time ran out. Only the remaining cases look at
        /// the task itself, so a cancel or timeout never reads card data. A task still running with
        /// neither cancel nor timeout falls through every branch and nothing is shown.
        /// </summary>
        async void OnAssigned((Task, ProgressBarResult) result)
        {
            try
            {
                LogMethodStarted();

                IsBusy = true;

                //Cancel logic
                if (result.Item2 == ProgressBarResult.Cancel)
                {
                    // Cancelling the shared source passes cancellation to the pending
                    // GetCardNumber call started in WaitTask.
                    _cts.Cancel();
                }
                else if (result.Item2 == ProgressBarResult.Timeout)
                {
                    _userDialogs.ShowErrorToast(ErrorResource.DataTimeout);
                }
                else if (result.Item1.IsCompleted && !result.Item1.IsFaulted)
                {
                    //Case 1. IF TASK COMPLETED WITH SUCCESS (CARD SWIPED)
                    var task = result.Item1 as Task<byte[]>;
                    // The cast only succeeds for a Task<byte[]> like the one WaitTask returns; any
                    // other task type is reported as an unknown error.
                    if (task != null)
                    {
                        try
                        {
                            // The task has already completed, so awaiting it returns the bytes at
                            // once or rethrows its exception; a ControllerException is shown
                            // through DisplayError.
                            var data = await task;

                            //card is bytes starting from last one!
                            var cardBytes = data;

                            if (cardBytes == null)
                            {
                                _userDialogs.ShowErrorToast(ErrorResource.UnknownError);
                                return;
                            }

                            //check if card assigned, then show error:
                            if (await _keyUserService.IsCardAssigned(cardBytes))
                            {
                                // A card already bound to a user is rejected, and _key is left
                                // unchanged.
                                _userDialogs.ShowErrorToast(AppResource.CardAlreaydAssigned);
                                return;
                            }

                            //assign card if received and not assigned:
                            CodeAssigned = true;
                            // CodeAssigned is set before going back so OnNavigatedFrom passes the
                            // updated _key to the previous page.
                            _key.Type = UserKeyType.RFID;
                            _key.Key = cardBytes;

                            await _navigationService.GoBackAsync();

                            _userDialogs.Toast(new ToastConfig(AppResource.CodeAssigned) { BackgroundColor = ColorsHelper.GreenButtonColor });
                            cardBytes = null;
                        }
                        catch (ControllerException cex)
                        {
                            DisplayError(cex);
                        }
                    }
                    else
                    {
                        _userDialogs.ShowErrorToast(ErrorResource.UnknownError);
                        return;
                    }
                }
                else if (result.Item1.IsCompleted)
                {
                    // A faulted task stores its error wrapped in an AggregateException, so the
                    // ControllerException is looked for in InnerException. Only error code -1000
                    // shows the exception's own message; every other failure shows the generic
                    // unknown error.
                    var exception = result.Item1.Exception?.InnerException as ControllerException;

                    if (exception != null && exception.ErrorCode == -1000)
                    {
                        _userDialogs.ShowErrorToast(exception.Message ?? ErrorResource.UnknownError);
                    }
                    else
                    {
                        _userDialogs.ShowErrorToast(ErrorResource.UnknownError);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                // IsBusy is cleared on every path, which re-enables the commands.
                IsBusy = false;
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Any earlier read is cancelled and its source disposed before a new source is made, so a
        /// fresh read never shares a token with a stale one. The controller is pinged first, then
        /// the card read runs on a thread-pool task with the new token, and the task's result is
        /// whatever GetCardNumber returns.
        /// </summary>
        async Task<byte[]> WaitTask()
        {
            if (_cts != null)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
            }
            _cts = new CancellationTokenSource();

            await SelectedPickerItem.PingController(_controllerTcpService, _appSettingsService);

            return await Task.Run(async () =>
            {
                var cardData = await _controllerTcpService.GetCardNumber(
                    SelectedPickerItem.GetPacketFromControlPoint(_appSettingsService), _cts.Token);

                return cardData;
            });
        }

        DelegateCommand _manualAssignCodeCommand;

        public DelegateCommand ManualAssignCodeCommand => _manualAssignCodeCommand ?? (
            _manualAssignCodeCommand = new DelegateCommand(OnManualAssignCode,
                              () => !IsBusy).ObservesProperty(() => IsBusy));

        async void OnManualAssignCode()
        {
            try
            {
                LogMethodStarted();

                // The popup's result comes back as a "ManualResult" parameter, handled in
                // OnNavigatedTo.
                await _navigationService.NavigateAsync("ManualCardInputPopup");
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded();
            }
        }

        DelegateCommand _assignPinCodeCommand;

        public DelegateCommand AssignPinCodeCommand => _assignPinCodeCommand ?? (
            _assignPinCodeCommand = new DelegateCommand(OnAssignPinCode,
                              () => !IsBusy).ObservesProperty(() => IsBusy));

        /// <summary>
        /// Validates the PIN text, turns it into key bytes, and rejects it if either those bytes or
        /// the text itself is already assigned.
        /// </summary>
        async void OnAssignPinCode()
        {
            try
            {
                IsBusy = true;

                // Checks run in the order empty, length, numeric, so each failure shows its own
                // validation message.
                if (String.IsNullOrEmpty(Pincode))
                {
                    _userDialogs.ShowValidationToast(ValidationResource.PincodeReq);
                    return;
                }

                // Four to eight characters; the largest eight-digit value, 99999999, fits the uint
                // range, so the parse below only fails on non-numeric text.
                if(Pincode.Length < 4 || Pincode.Length > 8)
                {
                    _userDialogs.ShowValidationToast(ValidationResource.PincodeLength);
                    return;
                }

                uint pinCode;

                if (!uint.TryParse(Pincode, out pinCode))
                {
                    _userDialogs.ShowValidationToast(ValidationResource.PincodeWrong);
                    return;
                }

                // Leading zeros vanish in the number, so "0042" and "00042" give the same bytes;
                // the byte lookup catches that clash, and the second lookup checks the typed text.
                var key = pinCode.GetCardBytes();

                //check both card bytes and pincode numbers to an existance, and add pincode bytes if 
                //it does not exist in db as byte[]
                if (await _keyUserService.IsCardAssigned(key))
                {
                    _userDialogs.ShowValidationToast(AppResource.CardAlreaydAssigned);
                    return;
                }

                if (await _keyUserService.IsCardAssigned(Pincode))
                {
                    _userDialogs.ShowValidationToast(AppResource.CardAlreaydAssigned);
                    return;
                }

                // Representation keeps the typed text with any leading zeros, while Key holds the
                // bytes of the parsed number.
                _key.Key = key;
                _key.Representation = Pincode;
                _key.Type = UserKeyType.Pincode;
                PincodeAssigned = true;

                await _navigationService.GoBackAsync();
                _userDialogs.ShowSuccessToast(AppResource.CodeAssigned);
            }
            finally
            {
                IsBusy = false;
            }
        }

        DelegateCommand<UserKeyType?> _helpCommand;

        public DelegateCommand<UserKeyType?> HelpCommand => _helpCommand ??
            (_helpCommand = new DelegateCommand<UserKeyType?>(OnHelp,
                (arg) => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Opens the help popup with a fixed title and localized text for the given key type; null
        /// or any other type opens nothing.
        /// </summary>
        void OnHelp(UserKeyType? arg)
        {
            LogMethodStarted();

            if (arg == null)
                return;

            switch (arg)
            {
                case UserKeyType.RFID:
                    _navigationService.NavigateAsync("HelpPopup",
                        ("Title", "RFID ID"), ("Content", AppResource.UserIdDescription));
                    break;
                case UserKeyType.Pincode:
                    _navigationService.NavigateAsync("HelpPopup",
                        ("Title", "PINCODE ID"), ("Content", AppResource.PincodeDescription));
                    break;
                case UserKeyType.ViKey:
                    _navigationService.NavigateAsync("HelpPopup",
                        ("Title", "ViKey"), ("Content", AppResource.ViKeyDescription));
                    break;
                default:
                    break;
            }

            LogMethodEnded();
        }

        DelegateCommand _manualRfidCommand;

        public DelegateCommand ManualRfidCommand => _manualRfidCommand ?? (
            _manualRfidCommand = new DelegateCommand(OnManualRfid,
                              () => !IsBusy).ObservesProperty(() => IsBusy));

        /// <summary>
        /// Builds an RFID key from typed values. With IsCardCode true, a facility that fits a byte
        /// (0–255) and a card number that fits a ushort (0–65535) are packed by GetWiegand26Bytes.
        /// Otherwise the serial must fit a uint and goes through GetCardBytes, the same conversion
        /// used for PIN codes. Parse failures and duplicates set ErrorText as well as showing a
        /// toast.
        /// </summary>
        async void OnManualRfid()
        {
            try
            {
                IsBusy = true;

                LogMethodStarted(
                    $"{nameof(Facility)}:{Facility}",
                    $"{nameof(CardNumber)}={CardNumber}",
                    $"{nameof(SerialNumber)}={SerialNumber}",
                    $"{nameof(IsCardCode)}={IsCardCode}");

                byte[] cardByteData;

                if (IsCardCode == true)
                {
                    byte fac;
                    ushort card;
                    if (!byte.TryParse(Facility, out fac) ||
                        !ushort.TryParse(CardNumber, out card))
                    {
                        _userDialogs.ShowValidationToast(ValidationResource.ParseNumberError);
                        ErrorText = ValidationResource.ParseNumberError;
                        return;
                    }
                    cardByteData = fac.GetWiegand26Bytes(card);
                    if (await _keyUserService.IsCardAssigned(cardByteData))
                    {
                        _userDialogs.ShowValidationToast(AppResource.CardAlreaydAssigned);
                        ErrorText = AppResource.CardAlreaydAssigned;
                        return;
                    }
                    _key.Key = cardByteData;
                    // Both typed parts are stored separated by a semicolon, so facility 12 and
                    // card 3456 give "12;3456".
                    _key.Representation = $"{Facility};{CardNumber}";
                    _key.Type = UserKeyType.RFID;
                    CodeAssigned = true;
                    await _navigationService.GoBackAsync();

                    _userDialogs.ShowSuccessToast(AppResource.CodeAssigned);
                    // This return skips the serial branch; the finally block still clears IsBusy
                    // and logs the end.
                    return;
                }

                uint serial;
                if (!uint.TryParse(SerialNumber, out serial))
                {
                    _userDialogs.ShowValidationToast(ValidationResource.ParseNumberError);
                    ErrorText = ValidationResource.ParseNumberError;
                    return;
                }
                cardByteData = serial.GetCardBytes();
                if (await _keyUserService.IsCardAssigned(cardByteData))
                {
                    _userDialogs.ShowValidationToast(AppResource.CardAlreaydAssigned);
                    ErrorText = AppResource.CardAlreaydAssigned;
                    return;
                }

                _key.Key = cardByteData;
                _key.Representation = $"{SerialNumber}";
                _key.Type = UserKeyType.RFID;
                CodeAssigned = true;
                await _navigationService.GoBackAsync();

                _userDialogs.ShowSuccessToast(AppResource.CodeAssigned);
            }
            finally
            {
                IsBusy = false;

                LogMethodEnded();
            }
        }
        #endregion

        #region -- Overrides --

        /// <summary>
        /// Parameters are checked in a fixed order: the title and KeyVm from the calling page, then
        /// "ManualResult" from the manual card popup, then "ProgressDialogResult" from the progress
        /// popup. The manual result writes into _key, so it relies on a KeyVm received in an
        /// earlier navigation.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("UserTitle", out string userTitle))
            {
                UserTitle = userTitle;
            }
            if (parameters.TryGetValue("KeyVm", out KeyVm key))
            {
                _key = key;
                // KeyType only changes when the key already has a type; because of this null check
                // the RFID fallback is never used.
                if(_key.Type != null)
                    KeyType = _key.Type ?? UserKeyType.RFID;
            }

            if (parameters.TryGetValue("ManualResult", out ManualNavigation manualResult))
            {
                _key.Key = manualResult.Card;
                _key.Representation = manualResult.Representation;
                _key.Type = UserKeyType.RFID;

                CodeAssigned = true;

                await _navigationService.GoBackAsync();
                _userDialogs.Toast(new ToastConfig(AppResource.CodeAssigned) { BackgroundColor = ColorsHelper.GreenButtonColor });
            }

            if (parameters.TryGetValue("ProgressDialogResult", out ProgressDialogNavigationResult result))
            {
                // OnAssigned is async void and is not awaited, so base.OnNavigatedTo runs while
                // the result may still be in progress.
                OnAssigned(new ValueTuple<Task, ProgressBarResult>(result.TaskToWait, result.Result));
            }

            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // With no flag set, no "KeyVm" parameter is added, so leaving without assigning sends
            // nothing back.
            if(CodeAssigned || ViKeyAssigned || PincodeAssigned)
                parameters.Add("KeyVm", _key);

            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Loads every control point through a fresh database context and maps them for the picker.
        /// The saved control point is reselected only if its Id is still in the list; otherwise
        /// nothing is selected. Assigning SelectedPickerItem runs OnSelectedCPchanged, which writes
        /// the same Id back to settings.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();

                IsBusy = true;

                // await using disposes the context when the method exits, after ToListAsync has
                // materialized the list.
                await using var context = _contextFactory.CreateEvvirenDbContext();

                List<Entities.ControlPoint> cps = await context.ControlPoints
                    .ToListAsync();

                if (cps != null)
                {
                    PickerItems = _mapper.Map<List<ControlPointVm>>(cps);

                    if (_appSettingsService.KeyAssignControlPointSavedId != null)
                    {
                        if(PickerItems.Select(x => x.Id)
                         .Contains(_appSettingsService.KeyAssignControlPointSavedId.Value))
                        {
                            SelectedPickerItem = PickerItems.FirstOrDefault(x =>
                            x.Id == _appSettingsService.KeyAssignControlPointSavedId);
                        }
                    }
                }
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Posting the toast to the main thread lets this method be called from any thread. The
        /// text is the given message, then the exception's message, then the generic unknown error;
        /// the base handling runs in every case.
        /// </summary>
        public override void DisplayError(Exception ex, string errorMessage = null, bool displayError = true)
        {
            if (displayError)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _userDialogs.ShowErrorToast(errorMessage ?? ex.Message ?? ErrorResource.UnknownError);
                });
            }

            base.DisplayError(ex, errorMessage, displayError);
        }

        /// <summary>
        /// Disposable
        /// </summary>
        public void Destroy()
        {
            // The source is disposed without being cancelled, then set to null so a later WaitTask
            // skips its cleanup step.
            _cts?.Dispose();
            _cts = null;
        }

        #endregion
    }
}
