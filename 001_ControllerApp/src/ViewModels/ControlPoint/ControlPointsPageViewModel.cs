/*
 * Lists stored controllers with their locations, lets the user search them by text or pick a
 * location, and checks each controller's live connection state. InitializeAsync reads locations
 * and control points from the local database on a background thread and maps them into
 * PickerItems, InitialData and Items. It then starts CheckState, which pings every listed
 * controller in parallel without being awaited. Selecting a row opens a tabbed detail page, add
 * checks a capacity limit before starting a wizard, and delete asks twice and may reset the device
 * before removing the row. IsBusy is the shared guard that blocks overlapping selection, commands
 * and reloads, and a ControlPointUpdated event triggers a full reload until Destroy unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.ControlPoint
{
    /// <summary>
    /// Page view model for the controller list; the base class supplies Items, InitialData,
    /// PickerItems, search and picker filtering, and the busy and loader helpers.
    /// </summary>
    public class ControlPointsPageViewModel : SearchViewModelBase<ControlPointVm, LocationVm>, IDestructible
    {
        private readonly INavigationService _navigationService;
        private readonly IControlPointService _controlPointService;
        private readonly IMapper _mapper;
        private readonly IPageDialogService _pageDialogService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IControllerTcpService _controllerTcpService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IEvvirenLimitsProvider _limitsProvider;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IWifiService _wifiService;
        /// <summary>
        /// Backs Refreshing, which drives the pull-to-refresh spinner while OnRefresh reloads.
        /// </summary>
        private bool _refreshing;
        private DelegateCommand<ControlPointVm> _controlCommand;
        private DelegateCommand _refreshCommand;

        public ControlPointsPageViewModel(INavigationService navigationService,
            IMapper mapper,
            IControlPointService controlPointService, IPageDialogService pageDialogService, IEventAggregator eventAggregator,
            IControllerTcpService controllerTcpService, IAppSettingsService appSettingsService, IEvvirenLimitsProvider limitsProvider,
            IEvvirenDbContextFactory contextFactory, IUserDialogs dialogs, IWifiService wifiService)
            : base(dialogs)
        {
            _navigationService = navigationService;
            _mapper = mapper;
            _controlPointService = controlPointService;
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _controllerTcpService = controllerTcpService;
            _appSettingsService = appSettingsService;
            _limitsProvider = limitsProvider;
            _contextFactory = contextFactory;
            _wifiService = wifiService;
            // A controller matches by its own name or by its location's name.
            SearchFilter = x => x.Location?.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase) == true || x.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase);

            // The handler stays registered until Destroy removes it.
            _eventAggregator.GetEvent<ControlPointUpdated>()
                .Subscribe(ControlPointsUpdated);
        }

        /// <inheritdoc />
        public override ControlPointVm SelectedItem
        {
            get => base.SelectedItem;
            // Only a non-null value starts navigation, so clearing the selection does not open a
            // page.
            set
            {
                base.SelectedItem = value;
                if (value != null)
                {
                    SelectedChanged(value);
                }
            }
        }

        /// <summary>
        /// Runs as async void from the property setter; the IsBusy check drops a second selection
        /// made while an earlier navigation is still pending.
        /// </summary>
        private async void SelectedChanged(ControlPointVm value)
        {
            if (IsBusy || value == null)
            {
                return;
            }

            try
            {
                IsBusy = true;

                // An LRE2RS485 device gets network and router info tabs; every other device type
                // gets network, main and extended tabs. The title uses SelectedItem, which the
                // setter assigned just before this call.
                if (value.Device == Models.Controller.DeviceType.LRE2RS485)
                {
                    await _navigationService.NavigateAsync($"StyledTabbedPage?title={SelectedItem.Name}&createTab=CpNetworkPage&createTab=RouterInfoPage",
                        new NavigationParameters { { "ControlPointVm", value } });
                }
                else
                {
                    await _navigationService.NavigateAsync($"StyledTabbedPage?title={SelectedItem.Name}&createTab=CpNetworkPage&createTab=CpMainPage&createTab=CpExtendedPage",
                        new NavigationParameters { { "ControlPointVm", value } });
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public bool Refreshing
        {
            get => _refreshing;
            set => SetProperty(ref _refreshing, value);
        }

        /// <summary>
        /// False while the page is busy or while any row is busy. With three rows and one still
        /// pinging, the result is false. Since the value is computed, it is raised by hand after
        /// busy changes, after pings and on navigation.
        /// </summary>
        public bool PullToRefreshEnabled => !IsBusy && !(Items?.Any(d => d.IsBusy) == true);

        /// <summary>
        /// Created once on first access; ObservesProperty re-checks CanExecute whenever IsBusy
        /// changes, so the button is disabled while busy.
        /// </summary>
        public DelegateCommand<ControlPointVm> ControlCommand =>
                  _controlCommand ?? (_controlCommand = new DelegateCommand<ControlPointVm>(OnControl, arg => !IsBusy)
                      .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Opens the manual control page for the given controller, passing it under the
        /// ControlPointVm key.
        /// </summary>
        protected void OnControl(ControlPointVm model)
        {
            try
            {
                IsBusy = true;
                LogMethodStarted();
                // ReSharper disable once UnusedVariable
                var result = _navigationService.NavigateAsync("ManualControlPage",
                    new NavigationParameters { { "ControlPointVm", model } });

                return;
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

        /// <inheritdoc />
        protected override async void OnAdd()
        {
            try
            {
                ShowLoader();
                LogMethodStarted();
                // The context is disposed before any navigation, so the limit check does not hold
                // the database open while the wizard runs.
                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    if (await context.IsReachLimitAsync<Entities.ControlPoint>(false))
                    {
                        // When the limit is reached, the alert shows the configured controller
                        // capacity and the method returns early; the finally block still hides the
                        // loader.
                        var limitOptions = await _limitsProvider.GetAsync();
                        await _pageDialogService.DisplayAlertAsync(AppResource.LimitReached,
                            string.Format(AppResource.LimitReachedDescription, AppResource.ControlPoint, limitOptions.ControllersCapacity),
                            AppResource.Ok);
                        return;
                    }
                }

                // Cloud mode starts at the first wizard page, while local mode starts at the
                // sign-up page; both open modally.
                if (_appSettingsService.IsCloud)
                {
                    await _navigationService.NavigateAsync("NavigationPage/WizardPage1", useModalNavigation: true);
                }
                else
                {
                    await _navigationService.NavigateAsync("NavigationPage/WizardSignUpPage", useModalNavigation: true);
                }
            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        /// <inheritdoc />
        protected override async void OnDelete(ControlPointVm model)
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;
                // The popup text shows the question, then the location name in bold (empty when
                // there is no location), then the controller name in bold, or "-" when the name is
                // null.
                var vm = new InfoActionOptions
                {
                    Title = AppResource.Delete,
                    Text = new FormattedString
                    {
                        Spans =
                        {
                            new Span {Text = AppResource.SureDeleteControlPoint + "\n\n"},
                            new Span {Text = (model.Location?.Name ?? string.Empty) + "\n", FontAttributes = FontAttributes.Bold},
                            new Span {Text = model.Name ?? "-", FontAttributes = FontAttributes.Bold},
                        }
                    }
                };

                vm.ActionButtonText = AppResource.Delete;
                vm.CancelButtonText = AppResource.Cancel;
                // Runs when the popup closes; a false value means the user cancelled, and nothing
                // further happens.
                vm.Callback = async value =>
                {
                    try
                    {
                        if (!value)
                        {
                            return;
                        }

                        var confirm = await _pageDialogService.DisplayAlertAsync(AppResource.ConfirmAction, AppResource.ConfirmResetControlPoint, AppResource.Ok,
                            AppResource.Cancel);

                        // The database row is removed whether or not this second dialog is
                        // confirmed; the confirmation only decides whether a factory reset is sent
                        // to the device.
                        ShowLoader();
                        if (confirm)
                        {
                            // The reset runs on the thread pool and is not awaited, so the row is
                            // removed without waiting for the device to answer.
                            Task.Run(async () =>
                            {
                                try
                                {
                                    await _controllerTcpService.ResetToFactory(model.GetPacketFromControlPoint<ResetToFactoryAction>(ResetToFactoryAction.ResetAll, _appSettingsService));
                                    // For a direct connection, the app leaves the controller's
                                    // access point after sending the reset.
                                    if (model.ConnectionState == ConnectionState.Direct)
                                    {
                                        _wifiService.Disconnect(model.ApSSID);
                                    }
                                }
                                catch (ControllerSubModule.Device.ControllerException)
                                {
                                }

                            });
                        }

                        await using (var context = _contextFactory.CreateEvvirenDbContext())
                        {
                            // The row is removed from both the shown Items and the unfiltered
                            // InitialData, so it disappears from the list whichever filter is
                            // active.
                            context.ControlPoints.Remove(model.DbEntity);
                            await context.CommitAsync();
                            Items.Remove(model);
                            InitialData.Remove(model);
                        }
                    }
                    finally
                    {
                        HideLoader();
                    }
                };

                // ReSharper disable once UnusedVariable
                var result = await _navigationService.NavigateAsync("InfoActionPopup", ("InfoActionOptions", (object)vm));
            }
            finally
            {
                // Cleared once the popup navigation returns; the callback runs later and manages
                // only the loader.
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public DelegateCommand RefreshCommand =>
            _refreshCommand ?? (_refreshCommand = new DelegateCommand(OnRefresh, () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        private async void OnRefresh()
        {
            try
            {
                LogMethodStarted();
                // Refreshing is bound to the view, so it is set through the main thread both
                // before and after the reload.
                MainThread.BeginInvokeOnMainThread(() => Refreshing = true);
                await InitializeAsync(null);
            }
            finally
            {
                MainThread.BeginInvokeOnMainThread(() => Refreshing = false);
                LogMethodEnded();
            }
        }

        /// <inheritdoc />
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Row busy states may have changed while another page was shown, so the computed flag
            // is re-raised on the main thread.
            MainThread.BeginInvokeOnMainThread(() => RaisePropertyChanged(nameof(PullToRefreshEnabled)));

        }

        /// <inheritdoc />
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            LogMethodStarted();
            // A reload requested while busy is dropped, for example one from the update event
            // during a delete or a navigation.
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                // The database reads run on the thread pool with a fresh context, and locations
                // are read without change tracking.
                var tuple = await Task.Run(async () =>
                {
                    // ToList execute making group instead of List<Location>
                    // ReSharper disable once InvokeAsExtensionMethod
                    await using var context = _contextFactory.CreateEvvirenDbContext();
                    var locations = await EntityFrameworkQueryableExtensions.AsNoTracking(context.Locations).ToListAsync();
                    var controlPoints = await _controlPointService.GetFullList(context, false, false);
                    return (locations, controlPoints);
                });

                // If locations come back null, the previous picker items are kept.
                if (tuple.locations != null)
                {
                    PickerItems = _mapper.Map<List<LocationVm>>(tuple.locations);
                }

                // If control points come back null, Items stays as it was and no pings start.
                if (tuple.controlPoints == null)
                {
                    return;
                }

                // InitialData holds the full mapped list, and Items is a separate collection
                // created from it.
                InitialData = _mapper.Map<List<ControlPointVm>>(tuple.controlPoints);

                Items = new ObservableCollection<ControlPointVm>(InitialData);
                CheckWait();
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        private void CheckWait()
        {
            // CheckState is started but not awaited, so the list appears at once and connection
            // states fill in as each ping finishes.
            CheckState().ConfigureAwait(false);
        }

        /// <summary>
        /// Pings all rows in parallel. A row whose Id matches skip copies skip's ConnectionState
        /// instead of being pinged. For example, with skip.Id 5, row 5 takes that state and every
        /// other row is pinged. CheckWait passes no skip, so all rows are pinged.
        /// </summary>
        private async Task CheckState(ControlPointVm skip=null)
        {
            try
            {
                LogMethodStarted();
                if (Items != null && Items.Any())
                {
                    var tasks = new List<Task>(Items.Count);
                    foreach (var item in Items)
                    {
                        if (skip != null && item.Id == skip.Id)
                        {
                            item.ConnectionState = skip.ConnectionState;
                        }
                        else
                        {
                            tasks.Add(item.PingController(_controllerTcpService, _appSettingsService));
                        }
                    }

                    await Task.WhenAll(tasks);
                }
            }
            finally
            {
                // Runs even if a ping throws, so the pull-to-refresh flag is re-evaluated after
                // the pings either finish or fail.
                MainThread.BeginInvokeOnMainThread(() => RaisePropertyChanged(nameof(PullToRefreshEnabled)));
                LogMethodEnded();
            }
        }

        /// <summary>
        /// The event payload is ignored, and the whole list is reloaded without being awaited.
        /// </summary>
        private void ControlPointsUpdated((ControlPointVm, CpViewModelBase) tuple)
        {
            InitializeAsync(null).ConfigureAwait(false);
        }

        public void Destroy()
        {
            _eventAggregator.GetEvent<ControlPointUpdated>().Unsubscribe(ControlPointsUpdated);
        }

        /// <inheritdoc />
        protected override bool PickerFilter(ControlPointVm item) => item.LocationId == SelectedPickerItem.Id;

        protected override void OnIsBusyChanged()
        {
            // PullToRefreshEnabled depends on IsBusy, so it is raised with every busy change.
            RaisePropertyChanged(nameof(PullToRefreshEnabled));
            base.OnIsBusyChanged();
        }
    }
}
