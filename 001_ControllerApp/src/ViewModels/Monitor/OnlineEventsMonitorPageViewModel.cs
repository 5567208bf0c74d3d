/*
 * Shows live controller events for up to three control points chosen in the online-events
 * settings. The constructor subscribes to the TCP service's MessageReceivedEvent and keeps the
 * screen on. InitializeAsync loads the settings and caches key users and control points, then asks
 * each configured control point to start sending online messages. Each received event becomes one
 * or more ReportVm rows, which get controller and user names, are matched against the current
 * filter, go to the top of Items and are published through the event aggregator; key-user events
 * can also queue a photo preview popup, shown one at a time. Leaving the page stops listening,
 * coming back with "updated" reloads settings and starts again, and Destroy unsubscribes and stops
 * everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using ControllerSubModule.Device;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using XamBasePacket.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using FilterPopup = ControllerApp.Views.Popups.FilterPopup;

namespace ControllerApp.ViewModels.Monitor
{
    public class OnlineEventsMonitorPageViewModel : EvvirenViewModelBase, IDestructible
    {
        /// <summary>
        /// Pending photo previews. Only one popup is on screen at a time, guarded by _isPopupShown,
        /// and each popup's Callback dequeues and shows the next one.
        /// </summary>
        private readonly Queue<UserPreviewPopupOptions> _eventsUsersOptions = new Queue<UserPreviewPopupOptions>();

        private readonly INavigationService _navigationService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IControlPointService _controlPointService;
        private readonly IControllerTcpService _controllerTcpService;
        private readonly IKeyUserService _keyUserService;
        private readonly IMapper _mapper;
        /// <summary>
        /// Null until InitializeAsync runs; while it is null, incoming events are dropped and
        /// starting or stopping listening does nothing.
        /// </summary>
        private OnlineEventsSettings _eventsSettings;

        private readonly IPageDialogService _pageDialogService;

        private readonly IEvvirenDbContextFactory _contextFactory;

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Set by Destroy so that a failed connection in StartListenController stops retrying once
        /// the page is gone.
        /// </summary>
        private bool _isDestroyed;
       
        /// <summary>
        /// True from the moment a preview is scheduled until its callback finds the queue empty.
        /// </summary>
        private bool _isPopupShown;
        /// <summary>
        /// Lookup caches filled once in InitializeAsync, so event handling resolves names and
        /// photos without touching the database. Returning with "updated" does not reload them.
        /// </summary>
        private List<KeyUser> _keyUsers;
        private List<Entities.ControlPoint> _controlPoints;

        public OnlineEventsMonitorPageViewModel( INavigationService navigationService, IAppSettingsService appSettingsService,
            IControlPointService controlPointService, IControllerTcpService controllerTcpService, IMapper mapper, IKeyUserService keyUserService, IPageDialogService pageDialogService, IEvvirenDbContextFactory contextFactory, IUserDialogs dialogs, IEventAggregator eventAggregator ) : base( dialogs )
        {
            _navigationService = navigationService;
            _appSettingsService = appSettingsService;
            _controlPointService = controlPointService;
            _controllerTcpService = controllerTcpService;
            _mapper = mapper;
            _keyUserService = keyUserService;
            _pageDialogService = pageDialogService;
            _contextFactory = contextFactory;
            _eventAggregator = eventAggregator;

            // Removed again in Destroy; until then the service keeps calling this handler.
            _controllerTcpService.MessageReceivedEvent += MessageReceivedEvent;
            // The screen stays awake while the monitor is alive; Destroy turns this off.
            DeviceDisplay.KeepScreenOn = true;
        }

        #region -- Public properties --

        private ObservableCollection<ReportVm> _items;
        /// <summary>
        /// The filter is the displayed resource text itself, compared by string equality against
        /// the three filter resources.
        /// </summary>
        private string _currentFilter = AppResource.AllEvents;

        public virtual ObservableCollection<ReportVm> Items
        {
            get => _items;
            set => SetProperty( ref _items, value );
        }

        #endregion
        #region -- Public commands --
        private DelegateCommand<ReportVm> _selectCommand;
        /// <summary>
        /// ObservesProperty re-evaluates CanExecute whenever IsBusy changes, so selection is
        /// blocked while the loader is shown.
        /// </summary>
        public DelegateCommand<ReportVm> SelectCommand => _selectCommand ?? (_selectCommand = new DelegateCommand<ReportVm>( OnSelect, arg => !IsBusy ).ObservesProperty( () => IsBusy));

        /// <summary>
        /// Only rows with a positive EventSource (key-user events) lead anywhere. The user is
        /// looked up by remote id; if found, the page opens with the row itself as parameter,
        /// otherwise an alert is shown. The loader is hidden in finally even when navigation or
        /// lookup throws.
        /// </summary>
        private async void OnSelect(ReportVm arg)
        {
            try
            {
                ShowLoader();
                var currentItem = arg; 
            // Rows with EventSource 0 or below are system events and are ignored without any
            // message.
            if (currentItem != null && currentItem.EventSource > 0)
            {
                var user = await _keyUserService.GetByRemoteId( currentItem.EventSource );

                if (user != null)
                {
                    await _navigationService.NavigateAsync("KeyUserInfoPage", new NavigationParameters{{ "ReportVm", currentItem }});

                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.UserNotExist, AppResource.Cancel);
                }
            }
            }
            finally
            {
                HideLoader();
            }
        }
        private DelegateCommand _settingsCommand;
        public DelegateCommand SettingsCommand => _settingsCommand ?? (_settingsCommand = new DelegateCommand( OnSettings, () => !IsBusy) );

        private void OnSettings()
        {
            try
            {
                LogMethodStarted();
                
                // Not awaited. When this page is shown again, OnNavigatedTo reloads settings only
                // if the parameters carry "updated" set to true.
                _navigationService.NavigateAsync("OnlineEventsSettingsPage");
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

        private DelegateCommand _filterCommand;
        public DelegateCommand FilterCommand => _filterCommand ?? (_filterCommand = new DelegateCommand( OnFilter, () => !IsBusy));

        private void OnFilter()
        {
            try
            {
                LogMethodStarted();

                // Three fixed choices; the one whose text equals the current filter starts
                // selected.
                var filterVm  = new List<SelectableItem<string>>
                {
                    new SelectableItem<string>(AppResource.AllEvents){ IsSelected = AppResource.AllEvents == _currentFilter},
                    new SelectableItem<string>(AppResource.KeyUserEvents){ IsSelected = AppResource.KeyUserEvents == _currentFilter},
                    new SelectableItem<string>(AppResource.SystemEvents){ IsSelected = AppResource.SystemEvents == _currentFilter},
                };
                

                // Not awaited; the chosen value arrives later through FilterCallback.
                PopupNavigation.Instance.PushAsync(new FilterPopup(filterVm, FilterCallback));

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

        /// <summary>
        /// A null or empty choice leaves filter and list unchanged. A new choice clears Items
        /// instead of re-filtering them, so only events received afterwards are matched against it.
        /// </summary>
        private void FilterCallback(string obj)
        {
            if (!string.IsNullOrEmpty(obj))
            {
                _currentFilter = obj;
                Items = new ObservableCollection<ReportVm>();
            }
        }

        #endregion


        #region -- Overrides --

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
            // Settings are read once here and again only after a return with "updated".
            _eventsSettings = _appSettingsService.OnlineEventsSettings;
            Items = new ObservableCollection<ReportVm>();
            
            // Both caches are loaded before listening starts, so the event handler can search
            // them.
            _keyUsers = await _keyUserService.GetListKeyUsers();
            _controlPoints = await _controlPointService.GetFullList();
            
            // Returns an already completed task; the per-controller starts keep running on their
            // own.
            await StartListenControllers();
            await base.InitializeAsync(parameters);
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

        
        /// <summary>
        /// Example: an event from controller 2 with EventSource 15 gets ControllerName from the
        /// control point with Id 2 and UserName and Photo from the key user with RemoteId 15. Under
        /// SystemEvents it is neither listed nor previewed. A ControllerException thrown here is
        /// swallowed; other exceptions are not caught.
        /// </summary>
        private void MessageReceivedEvent( object sender, OnlineMessageEventArg e )
        {
            try
            {
                if (_eventsSettings == null)
                {
                    return;
                }
                // One event may map to several rows, each handled below.
                var mappedItems = _mapper.Map<List<ReportVm>>(e.Event);
                
                foreach (var mappedItem in mappedItems)
                {
                    mappedItem.ControllerName = _controlPoints.FirstOrDefault(x => x.Id == e.ControllerId)?.Name ?? string.Empty;
                    // System events, and users missing from the cache, get empty names and photos.
                    mappedItem.UserName = mappedItem.EventSource <= 0 ? string.Empty : _keyUsers.FirstOrDefault(x => x.RemoteId == mappedItem.EventSource)?.Name ?? string.Empty;
                    mappedItem.Photo = mappedItem.EventSource <= 0 ? string.Empty : _keyUsers.FirstOrDefault(x => x.RemoteId == mappedItem.EventSource)?.Photo ?? string.Empty;
                

                // AllEvents lets every row through, KeyUserEvents only EventSource above 0,
                // SystemEvents only 0 or below.
                if (_currentFilter == AppResource.AllEvents ||
                    (_currentFilter == AppResource.KeyUserEvents && mappedItem.EventSource > 0) ||
                    (_currentFilter == AppResource.SystemEvents && mappedItem.EventSource <= 0))
                {
                    // Newest first. Nothing trims the list, so it grows for as long as the page
                    // listens.
                    Items.Insert( 0, mappedItem );
                    // Only rows that passed the filter are published.
                    _eventAggregator.GetEvent<OnlineMonitorItemAdded>().Publish(mappedItem);
                }

                // Previews appear for key-user events under AllEvents or KeyUserEvents, and only
                // when photo preview is enabled in settings.
                if (mappedItem.EventSource > 0 && _currentFilter != AppResource.SystemEvents && _eventsSettings.PhotoPreviewEnabled )
                {
                    
                    var keyUser = _keyUsers.FirstOrDefault( x => x.RemoteId == mappedItem.EventSource );
                    // A user missing from the cache gives null department and photo, and a full
                    // name of a single space.
                    var userOptions = new UserPreviewPopupOptions
                    {
                        Department = keyUser?.Department?.Name,
                        UserFullName = keyUser?.Surname + " " + keyUser?.Name,
                        Photo = keyUser?.Photo,
                        DelayTime = _eventsSettings.PhotoDelay,
                        Callback = () =>
                        {
                            // When the current popup calls back, the next queued preview is shown
                            // and the flag stays set; an empty queue clears it.
                            _isPopupShown = false;
                            if (_eventsUsersOptions.Count > 0)
                            {
                                _isPopupShown = true;
                                // Event handling may run off the UI thread, so popups are pushed
                                // on the main thread.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await PopupNavigation.Instance.PushAsync( new UserPreviewPopup( _eventsUsersOptions.Dequeue() ) );
                                } );

                            }
                        },
                    };
                    // Enqueued before the check below, so when nothing is showing the dequeue
                    // there takes this very item.
                    _eventsUsersOptions.Enqueue(userOptions);

                    // Starts the chain only when no popup is active; otherwise this preview waits
                    // for the callbacks.
                    if (!_isPopupShown)
                    {
                        _isPopupShown = true;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await PopupNavigation.Instance.PushAsync( new UserPreviewPopup( _eventsUsersOptions.Dequeue() ) );
                        } );
                    }
                }
                }
                // Raised once after all rows of the event are handled.
                RaisePropertyChanged("Items");
            }
            catch (ControllerException)
            {
            }
            
        }

        /// <summary>
        /// Listening restarts only when "updated" is present and true; it uses the newly read
        /// settings.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("updated", out bool isUpdated))
            {
                if (isUpdated)
                {
                    _eventsSettings = _appSettingsService.OnlineEventsSettings;
                    await StartListenControllers().ConfigureAwait(false);
                }
            }
             base.OnNavigatedTo(parameters);
        }
       
        /// <summary>
        /// Stops the control points of the settings in force at that moment. Stop failures of type
        /// ControllerException are written to the console and do not stop the base call.
        /// </summary>
        public override async void OnNavigatedFrom( INavigationParameters parameters )
        {
            try
            {
                await StopListenControllers();

            }
            catch ( ControllerException ex )
            {
                Console.WriteLine(ex);
            }
            base.OnNavigatedFrom( parameters );
        }

      

        /// <summary>
        /// Each stop is started without being awaited, and a completed task is returned, so callers
        /// that await it do not wait for the stops to finish.
        /// </summary>
        private Task StopListenControllers()
        {
            try
            {
                LogMethodStarted();
                if (_eventsSettings == null)
                {
                    return Task.CompletedTask;
                }
                if (_eventsSettings.FirstControlPointId.HasValue)
                {
                    StopListenController(_eventsSettings.FirstControlPointId.Value).ConfigureAwait(false);
                }
                if (_eventsSettings.SecondControlPointId.HasValue)
                {
                    StopListenController(_eventsSettings.SecondControlPointId.Value).ConfigureAwait(false);
                }
                if (_eventsSettings.ThirdControlPointId.HasValue)
                {
                    StopListenController(_eventsSettings.ThirdControlPointId.Value).ConfigureAwait(false);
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

            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads the control point by id from a new database context and sends the stop message
        /// only when it has an address. withoutRequest is forwarded unchanged to StopOnlineMessage.
        /// A ControllerException from the stop is written to the console.
        /// </summary>
        private async Task StopListenController(int controllerId, bool withoutRequest = false)
        {
            try
            {
                LogMethodStarted();
                // The context is disposed by await using once the lookup and stop finish.
                var context = _contextFactory.CreateEvvirenDbContext();

                await using (context)
                {
                    var cp = await context.ControlPoints.FindAsync(controllerId);
                    if (cp != null)
                    {
                        await Task.Run(async () =>
                        {
                            try
                            {
                                var controlPoint = _mapper.Map<ControlPointVm>(cp);
                                var (@do, port) = controlPoint.GetControlPointAddress(_appSettingsService);
                                // An empty address means there is nothing to stop.
                                if (!string.IsNullOrEmpty(@do))
                                {
                                    await _controllerTcpService.StopOnlineMessage(controlPoint.GetPacketFromControlPoint(true, _appSettingsService), withoutRequest);
                                }
                            }
                            catch (ControllerException ex)
                            {
                                Console.WriteLine(ex);
                            }
                        });
                    }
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

        /// <summary>
        /// Up to three ids, each started independently and not awaited; a null id is skipped.
        /// </summary>
        private Task StartListenControllers()
        {
            if (_eventsSettings == null)
            {
                return Task.CompletedTask;
            }
            if (_eventsSettings.FirstControlPointId.HasValue)
            {
                StartListenController(_eventsSettings.FirstControlPointId.Value).ConfigureAwait(false);
            }
            if (_eventsSettings.SecondControlPointId.HasValue)
            {
                StartListenController(_eventsSettings.SecondControlPointId.Value).ConfigureAwait(false);
            }
            if (_eventsSettings.ThirdControlPointId.HasValue)
            {
                StartListenController(_eventsSettings.ThirdControlPointId.Value).ConfigureAwait(false);
            }

            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Sends the start message for one control point. On a ControllerException while the page
        /// is alive, it waits 30 seconds, stops that controller (passing true for withoutRequest
        /// when ErrorCode is 10), then starts again without awaiting, so it retries every 30
        /// seconds until a start succeeds or the page is destroyed.
        /// </summary>
        private async Task StartListenController(int controllerId)
        {
                try
                {
                    LogMethodStarted();
                    var context = _contextFactory.CreateEvvirenDbContext();

                    await using (context)
                    {
                        var cp = await context.ControlPoints.FindAsync(controllerId);
                        if (cp != null)
                        {
                            var cpItem = _mapper.Map<ControlPointVm>(cp);
                            try
                            {
                                await Task.Run(async () =>
                                {
                                    await _controllerTcpService.StartOnlineMessage(
                                        cpItem.GetPacketFromControlPoint(cpItem.Id, _appSettingsService));
                                });
                            }
                            catch (ControllerException ex)
                            {
                                // After Destroy no retry happens; errors whose inner exception is
                                // an OperationCanceledException are not logged.
                                if (!_isDestroyed)
                                {

                                    await Task.Delay(TimeSpan.FromSeconds(30));

                                    await StopListenController(controllerId, ex.ErrorCode == 10);
                                    StartListenController(controllerId).ConfigureAwait(false);

                                }
                                else 
                                {
                                    if (!(ex.InnerException is OperationCanceledException))
                                    {
                                        LogError(ex);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                LogError(e);
                            }
                        }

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
        
        /// <summary>
        /// The flag is set first so pending retries stop, and the handler is removed before
        /// controllers are stopped, so late events are no longer processed. ControllerException
        /// from stopping is ignored.
        /// </summary>
        public async void Destroy()
        {
            _isDestroyed = true;
            _controllerTcpService.MessageReceivedEvent -= MessageReceivedEvent;
            
            DeviceDisplay.KeepScreenOn = false;
            try
            {
                await StopListenControllers();
            }
            catch (ControllerException)
            {
            }
        }
        #endregion
    }
}
