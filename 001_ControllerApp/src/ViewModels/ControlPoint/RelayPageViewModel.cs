/*
 * Relay mode selection page built on the radio-selection base. Before handing a selection to the
 * base, it validates the impulse time whenever the selected type shows its time entry.
 * OnNavigatedTo copies an incoming Time onto the selected type. Errors are shown as alert dialogs,
 * and row separators appear only on Android.
 */
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerSubModule.Resources;
using Prism.Navigation;
using Prism.Services;
using System;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.ControlPoint
{
    public class RelayPageViewModel : RadioSelectionViewModelBase<RelayMode, RelayVm>
    {
        private readonly IPageDialogService _pageDialogService;

        public RelayPageViewModel(
            INavigationService navigationService,
            IMapper mapper,
            IPageDialogService pageDialogService,
            IUserDialogs dialogs)
            : base(navigationService,
            mapper,
            dialogs,
            "",
            Device.RuntimePlatform == Device.Android
                ? SeparatorVisibility.Default
                : SeparatorVisibility.None)
        {
            _pageDialogService = pageDialogService;
        }

        protected override void OnSelectType()
        {
            try
            {
                LogMethodStarted();
                if (SelectedType == null)
                    return;

                if (SelectedType.IsEntryVisible)
                {
                    // double.TryParse uses the current culture, so whether "0.5" or "0,5" parses
                    // depends on the device locale.
                    if (double.TryParse(SelectedType.Time, out double value))
                    {
                        // The accepted range is 0.2 to 3 inclusive: "0.5" passes, while "5" or
                        // "abc" shows ImpulseTimeMessage and the base never receives the
                        // selection.
                        if (value < 0.2 || value > 3)
                        {
                            DisplayError(ValidationResource.ImpulseTimeMessage);
                            return;
                        }
                    }
                    else
                    {
                        DisplayError(ValidationResource.ImpulseTimeMessage);
                        return;
                    }
                }
                
                base.OnSelectType();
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

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The time is applied only when a type is already selected; otherwise the parameter is
            // ignored.
            if (parameters.TryGetValue(nameof(RelayVm.Time), out string time) && SelectedType != null)
            {
                SelectedType.Time = time;
            }
        }

        public override void DisplayError(string error)
        {
            // The alert is queued on the main thread and not awaited, so the base method runs
            // straight away.
            Device.BeginInvokeOnMainThread(
                () =>
                {
                    _pageDialogService.DisplayAlertAsync(AppResource.Waring, error ?? ErrorResource.UnknownError, AppResource.Ok);
                });
            base.DisplayError(error);
        }
    }
}
