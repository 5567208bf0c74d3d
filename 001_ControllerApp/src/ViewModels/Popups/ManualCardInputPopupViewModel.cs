/*
 * Collects a card identity by hand and hands it back to the page that opened the popup. IsCardCode
 * picks the mode. In card-code mode the user enters a facility and a card number; otherwise the
 * user enters a single serial number. In either mode the parsed input becomes a byte array, which
 * is checked with the key-user service. Only an unassigned card is returned, under the
 * "ManualResult" navigation key, as a ManualNavigation holding the display text and the bytes.
 */
using System;
using Acr.UserDialogs;
using ControllerApp.Constants;
using ControllerApp.Extensions;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using ControllerApp.Interfaces;

namespace ControllerApp.ViewModels.Popups
{
    public class ManualCardInputPopupViewModel : EvvirenViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IKeyUserService _keyUserService;
        /// <summary>
        /// Starts true, so the facility/card-number path is used until the view switches the mode.
        /// </summary>
        private bool _isCardCode = true;
        private string _serialNumber;
        private string _facility;
        private string _cardNumber;
        private DelegateCommand _submitCommand;
        private DelegateCommand _cancelCommand;

        public ManualCardInputPopupViewModel(INavigationService navigationService,
            IKeyUserService keyUserService,
            IUserDialogs dialogs) : base(dialogs, null)
        {
            _navigationService = navigationService;
            _keyUserService = keyUserService;
        }

        public bool IsCardCode
        {
            get => _isCardCode;
            set => SetProperty(ref _isCardCode, value);
        }

        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }

        public string Facility
        {
            get => _facility;
            set => SetProperty(ref _facility, value);
        }

        public string CardNumber
        {
            get => _cardNumber;
            set => SetProperty(ref _cardNumber, value);
        }

        /// <summary>
        /// Both commands are disabled while IsBusy is true, and ObservesProperty re-queries
        /// CanExecute whenever IsBusy changes, so a second tap during the awaited assignment check
        /// cannot start another submission.
        /// </summary>
        public DelegateCommand SubmitCommand => _submitCommand ?? (_submitCommand = new DelegateCommand(OnSubmit,
            () =>
            {
                return !IsBusy;
            }).ObservesProperty(() => IsBusy));

        /// <summary>
        /// Every early return below still runs the finally block, which clears IsBusy and logs the
        /// end.
        /// </summary>
        private async void OnSubmit()
        {
            try
            {
                IsBusy = true;
                LogMethodStarted(nameof(OnSubmit), null, $"Facility:{Facility}", $"CardNumber={CardNumber}", $"SerialNumber={SerialNumber}", $"{nameof(IsCardCode)}={IsCardCode}");

                byte[] res;
                if (IsCardCode)
                {
                    // The parse types set the ranges: facility 0–255, card number 0–65535. For
                    // example, facility "300" or an empty or null field fails, and the popup stays
                    // open with the parse error.
                    if (!byte.TryParse(Facility, out var facility) || !ushort.TryParse(CardNumber, out var cardNumber))
                    {
                        ErrorText = ValidationResource.ParseNumberError;
                        return;
                    }

                    res = facility.GetWiegand26Bytes(cardNumber);
                    // An already assigned card only sets ErrorText; the popup stays open and
                    // nothing is returned.
                    if (await _keyUserService.IsCardAssigned(res))
                    {
                        ErrorText = AppResource.CardAlreaydAssigned;
                        return;
                    }

                    // The display text joins the entered strings, not the parsed values, with ';'.
                    // Facility "012" and card "345" give "012;345".
                    await _navigationService.GoBackAsync(("ManualResult", new ManualNavigation($"{Facility};{CardNumber}",
                        res)));
                    return;
                }

                // Serial mode accepts 0–4294967295; anything else, including empty input, shows
                // the parse error.
                if (!uint.TryParse(SerialNumber, out var serialNumber))
                {
                    ErrorText = ValidationResource.ParseNumberError;
                    return;
                }

                res = serialNumber.GetCardBytes();
                if (await _keyUserService.IsCardAssigned(res))
                {
                    ErrorText = AppResource.CardAlreaydAssigned;
                    return;
                }

                // Returns the serial exactly as typed, together with its bytes.
                await _navigationService.GoBackAsync(("ManualResult",
                    new ManualNavigation(SerialNumber, res)));
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded(nameof(OnSubmit), null);
            }
        }

        public DelegateCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(OnCancel,
            () =>
            {
                return !IsBusy;
            }).ObservesProperty(() => IsBusy));

        /// <summary>
        /// Closes without a "ManualResult" parameter, so the caller gets no card.
        /// </summary>
        private void OnCancel()
        {
            _navigationService.GoBackAsync();
        }
    }
}
