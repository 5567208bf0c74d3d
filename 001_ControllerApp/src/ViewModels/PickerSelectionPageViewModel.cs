/*
 * Backs a generic pick-from-list page. The caller passes a PickerSelectionOptions object under the
 * "Options" navigation parameter. Picking an item can validate it, then stores it on that options
 * object, calls the options' ItemPicked callback, and can navigate back with the options.
 */
using Acr.UserDialogs;
using ControllerApp.Models.Common;
using ControllerApp.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;

namespace ControllerApp.ViewModels
{
    public class PickerSelectionPageViewModel : EvvirenViewModelBase
    {
        private readonly INavigationService _navigationService;
        private PickerSelectionOptions _options;
        private DelegateCommand<PickerItem> _selectCommand;
        public PickerSelectionPageViewModel(INavigationService navigationService
            , IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
        }

        public PickerSelectionOptions Options
        {
            get { return _options; }
            set { SetProperty(ref _options, value); }
        }

        public DelegateCommand<PickerItem> SelectCommand =>
            _selectCommand ?? (_selectCommand = new DelegateCommand<PickerItem>(OnSelect, arg => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// The method is async void because it runs as a command handler. Setting IsBusy disables
        /// SelectCommand until the finally block clears it, so repeated taps during validation or
        /// navigation are refused.
        /// </summary>
        private async void OnSelect(PickerItem arg)
        {
            try
            {
                if (arg is null) return;
                IsBusy = true;
                // A Validate delegate that returns false cancels the pick, leaving SelectedItem
                // unchanged. The finally block still resets IsBusy.
                if (arg.Validate != null && !await arg.Validate.Invoke()) return;
                Options.SelectedItem = arg;
                Options.ItemPicked?.Invoke(arg);
                if (Options.GoBackOnSelect)
                {
                    // Goes back with the same options object under "PickerPageSelected", after
                    // SelectedItem and the callback have been handled.
                    await _navigationService.GoBackAsync(("PickerPageSelected", Options));
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // TryGetValue writes straight into the field, bypassing SetProperty, so the change is
            // raised by hand. Without the parameter, Options stays as it was.
            if (parameters.TryGetValue("Options", out _options))
            {
                RaisePropertyChanged(nameof(Options));
            }
            base.Initialize(parameters);
        }
    }
}
