/*
 * Gives manual control over the selected control point's passage: free passage (always open),
 * blocked passage (always locked), the work mode used when neither is on, and a one-time opening.
 * Turning either toggle on through its property clears the other toggle. It then sends OpenMode,
 * LockMode or WorkMode through the controller TCP service, and OpenOnce is enabled only while both
 * toggles are off. When the item changes, ItemChangedTask reads the controller's current mode and
 * writes the backing fields directly, raising change notifications by hand so that no command is
 * sent back. A ControllerException resets both toggles without sending anything.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerSubModule.Device;
using Prism.Commands;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Tools
{
    public class ManualControlPageViewModel : ConnectionViewModelBase
    {
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// These backing fields are written directly in several places to update the UI without
        /// triggering the send in the property callbacks.
        /// </summary>
        private bool _isFreePassage;
        private bool _isBlockPassage;
        private DelegateCommand _openOnceCommand;
        /// <summary>
        /// All three enabled flags start as true until ItemChangedTask or EnabledStateHandle
        /// changes them.
        /// </summary>
        private bool _isFreePassageEnabled = true;
        private bool _isBlockPassageEnabled = true;
        private bool _openOnceEnabled = true;

        public ManualControlPageViewModel(
            IControlPointService controlPointService,
            IMapper mapper,
            IControllerTcpService controllerTcpService,
            IAppSettingsService appSettingsService,
            IEvvirenDbContextFactory dataContext,
            IUserDialogs userDialogs)
            : base(
                controllerTcpService,
                appSettingsService,
                mapper,
                controlPointService,
                dataContext,
                userDialogs)
        {
            _userDialogs = userDialogs;
        }

        public bool IsFreePassage
        {
            get => _isFreePassage;
            // The callback runs only when SetProperty sees a new value. Because the async lambda
            // is used as a plain callback, the setter returns before the send completes.
            set => SetProperty(ref _isFreePassage, value, async () => { await OnPassageChanged(true); });
        }

        public bool IsBlockPassage
        {
            get => _isBlockPassage;
            // Passing false marks the block toggle as the one the user changed, so
            // OnPassageChanged clears the free toggle.
            set => SetProperty(ref _isBlockPassage, value, async () => { await OnPassageChanged(false); });
        }

        public bool IsFreePassageEnabled
        {
            get => _isFreePassageEnabled;
            set => SetProperty(ref _isFreePassageEnabled, value);
        }

        public bool IsBlockPassageEnabled
        {
            get => _isBlockPassageEnabled;
            set => SetProperty(ref _isBlockPassageEnabled, value);
        }

        public bool OpenOnceEnabled
        {
            get => _openOnceEnabled;
            set => SetProperty(ref _openOnceEnabled, value);
        }

        public DelegateCommand OpenOnceCommand =>
            _openOnceCommand ?? (_openOnceCommand = new DelegateCommand(OnOpenOnce,
                () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Unlike the toggles, a missing selection here produces an error toast; the finally block
        /// still hides the loader.
        /// </summary>
        private async void OnOpenOnce()
        {
            try
            {
                ShowLoader();

                if (SelectedItem == null)
                {
                    _userDialogs.ShowErrorToast(AppResource.NeedSetControlPoint);
                    return;
                }

                await SendManualControlAction(SelectedItem, ManualControlAction.OpenOnceMode);
            }
            finally
            {
                HideLoader();
            }
        }

        /// <summary>
        /// Builds the packet from the control point and the action, then sends it on a thread-pool
        /// task. Toasts appear only when the selected item has a RelayDelayTime, and WorkMode never
        /// shows one. For example, OpenOnceMode with a RelayDelayTime of 5 shows the DoorOpen toast
        /// for five seconds.
        /// </summary>
        private async Task SendManualControlAction(ControlPointVm controlPoint, ManualControlAction manualControlAction)
        {
            try
            {
                await Task.Run(async () => await ControllerTcpService.ManualControl(controlPoint.GetPacketFromControlPoint(manualControlAction, AppSettingsService)));

                if (SelectedItem.RelayDelayTime.HasValue)
                {
                    switch (manualControlAction)
                    {
                        case ManualControlAction.OpenMode:
                            _userDialogs.ShowSuccessToast(AppResource.FreePassageEnabled);
                            break;
                        case ManualControlAction.LockMode:
                            _userDialogs.ShowSuccessToast(AppResource.DoorLocked);
                            break;
                        case ManualControlAction.OpenOnceMode:
                            _userDialogs.ShowSuccessToast(AppResource.DoorOpen, TimeSpan.FromSeconds(SelectedItem.RelayDelayTime.Value));
                            break;
                    }
                }
            }
            catch (ControllerException ex)
            {
                // On a ControllerException the message is shown and both toggles are cleared; any
                // other exception reaches the caller.
                _userDialogs.ShowErrorToast(ex.Message);
                DisablePassageSilently();
            }
        }

        /// <summary>
        /// The base reload runs first, so ConnectionState reflects the new item before the mode is
        /// read.
        /// </summary>
        protected override async Task ItemChangedTask(ControlPointVm item)
        {
            try
            {
                LogMethodStarted(nameof(ItemChangedTask));

                await base.ItemChangedTask(item);

                if (ConnectionState != ConnectionState.Offline)
                {
                    // Free passage can be used only when the item's RelayModeCode is a defined
                    // enum value.
                    IsFreePassageEnabled = Enum.IsDefined(item.RelayModeCode);

                    var result = await Task.Run(async () =>
                        await ControllerTcpService.GetManualControlInfo(
                            item.GetPacketFromControlPoint(AppSettingsService)));

                    // A null reply leaves the toggles as they were; notifications are raised once
                    // after the switch.
                    if (result != null)
                    {
                        switch (result.Mode)
                        {
                            case ManualControlInfo.AlwaysOpen:
                                _isFreePassage = true;
                                _isBlockPassage = false;

                                if (!IsFreePassageEnabled)
                                {
                                    // The field was just set to true, so this setter sees a change
                                    // to false and runs OnPassageChanged(true). With both toggles
                                    // now false, that call sends WorkMode to the controller.
                                    IsFreePassage = false;
                                }

                                break;

                            case ManualControlInfo.AlwaysLocked:
                                _isBlockPassage = true;
                                _isFreePassage = false;

                                break;

                            case ManualControlInfo.Work:
                                _isBlockPassage = false;
                                _isFreePassage = false;

                                break;
                        }

                        RaisePropertyChanged(nameof(IsFreePassage));
                        RaisePropertyChanged(nameof(IsBlockPassage));
                    }
                }
                else
                {
                    DisablePassageSilently();
                }

                // Recomputes whether OpenOnce is allowed from the loaded or cleared toggle state.
                EnabledStateHandle();
            }
            catch (ControllerException)
            {
                // A controller failure during the reload clears the loading flag and both toggles
                // without sending anything.
                IsConnectionLoading = false;
                DisablePassageSilently();
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(ItemChangedTask));
            }
            finally
            {
                LogMethodEnded(nameof(ItemChangedTask));
            }
        }

        /// <summary>
        /// Enables OpenOnce only while neither free nor blocked passage is on; when nothing is
        /// selected, the flag is left as it was.
        /// </summary>
        private void EnabledStateHandle()
        {
            try
            {
                LogMethodStarted(nameof(EnabledStateHandle));

                if (SelectedItem != null)
                {
                    OpenOnceEnabled = !IsFreePassage && !IsBlockPassage;
                }
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(EnabledStateHandle));
            }
            finally
            {
                LogMethodEnded(nameof(EnabledStateHandle));
            }
        }

        /// <summary>
        /// Clears the toggle that did not change, so at most one stays on, then sends the mode
        /// derived from both: free selects OpenMode, block selects LockMode, and neither selects
        /// WorkMode. For example, switching block on while free was on clears free and sends
        /// LockMode. Switching free off with block off sends WorkMode.
        /// </summary>
        private async Task OnPassageChanged(bool isFreePassageChanged)
        {
            try
            {
                LogMethodStarted(nameof(OnPassageChanged));
                ShowLoader();

                if (SelectedItem != null)
                {
                    if (isFreePassageChanged)
                    {
                        _isBlockPassage = false;
                        RaisePropertyChanged(nameof(IsBlockPassage));
                    }
                    else
                    {
                        _isFreePassage = false;
                        RaisePropertyChanged(nameof(IsFreePassage));
                    }

                    await SendManualControlAction(SelectedItem,
                        IsFreePassage
                            ? ManualControlAction.OpenMode
                            : IsBlockPassage
                                ? ManualControlAction.LockMode
                                : ManualControlAction.WorkMode);

                    EnabledStateHandle();
                }
                else
                {
                    _userDialogs.ShowErrorToast(AppResource.NeedSetControlPoint);
                    DisablePassageSilently();
                }
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(OnPassageChanged));
            }
            finally
            {
                HideLoader();

                LogMethodEnded(nameof(OnPassageChanged));
            }
        }

        /// <summary>
        /// Turns both toggles off for the UI by writing the fields and raising notifications, so
        /// the property callbacks never send a command.
        /// </summary>
        private void DisablePassageSilently()
        {
            try
            {
                LogMethodStarted(nameof(DisablePassageSilently));

                _isFreePassage = false;
                _isBlockPassage = false;
                RaisePropertyChanged(nameof(IsFreePassage));
                RaisePropertyChanged(nameof(IsBlockPassage));
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(DisablePassageSilently));
            }
            finally
            {
                LogMethodEnded(nameof(DisablePassageSilently));
            }
        }
    }
}
