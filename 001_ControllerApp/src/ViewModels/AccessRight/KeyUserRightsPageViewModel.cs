/*
 * Backs a searchable list of access-right presets for key users, stored in a local Entity
 * Framework database. InitializeAsync loads every preset into InitialData and Items, and the
 * search filter narrows them by name. Add and clone first check the preset limit, and delete first
 * checks whether any key user still uses the preset. Confirmed deletes and clones then run inside
 * popup callbacks that change the database and both lists. Selecting a preset either returns it to
 * the calling page when FromKeyUser is set or opens the binding page for it. Each database step
 * opens and disposes its own context from the factory.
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
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Microsoft.EntityFrameworkCore;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ControllerApp.ViewModels.AccessRight
{
    public class KeyUserRightsPageViewModel : SearchViewModelBase<KeyUserAccessRightsVm>
    {
        private readonly INavigationService _navigationService;
        private readonly IMapper _mapper;
        private readonly IPageDialogService _pageDialogService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IControllerSyncService _controllerSyncService;
        private readonly IKeyBindControlPointService _bindControlPointService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IEvvirenLimitsProvider _limitsProvider;
        private readonly IEvvirenDbContextFactory _contextFactory;
        
        public KeyUserRightsPageViewModel(
            INavigationService navigationService,
            IMapper mapper,
            IPageDialogService pageDialogService,
            IAppSettingsService appSettingsService,
            IControllerSyncService controllerSyncService,
            IKeyBindControlPointService bindControlPointService,
            IEventAggregator eventAggregator,
            IEvvirenLimitsProvider limitsProvider,
            IEvvirenDbContextFactory contextFactory,
            IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
            _mapper = mapper;
            _pageDialogService = pageDialogService;
            _appSettingsService = appSettingsService;
            _controllerSyncService = controllerSyncService;
            _bindControlPointService = bindControlPointService;
            _eventAggregator = eventAggregator;
            _limitsProvider = limitsProvider;
            _contextFactory = contextFactory;

            // Case-insensitive substring match of the preset name against the search box, so
            // "gate" matches "Main Gate".
            SearchFilter = x => x.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Declared async void because the base class calls it as an event-style handler, so every
        /// exception is caught and logged here instead of reaching the caller.
        /// </summary>
        protected override async void OnAdd()
        {
            try
            {
                LogMethodStarted(nameof(OnAdd));
                ShowLoader();
                // The context lives only for the limit check and is disposed before navigating, so
                // it is not held open while the next page works.
                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    if (await context.IsReachLimitAsync<KeyUserAccessRights>())
                    {
                        // The limit options are read only to put the preset capacity into the
                        // alert text.
                        var limitOptions = await _limitsProvider.GetAsync();
                        await _pageDialogService.DisplayAlertAsync(AppResource.LimitReached,
                            string.Format(AppResource.LimitReachedDescription, AppResource.AccessRight, limitOptions.AccessRightsPresetCapacity),
                            AppResource.Ok);
                        return;
                    }
                }
                
                // Passes the current FromKeyUser value on to the binding page under the same key
                // name.
                await _navigationService.NavigateAsync(nameof(Views.AccessRight.KeyAccessBindCPPage), new NavigationParameters { { nameof(FromKeyUser), FromKeyUser } });
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                HideLoader();
                LogMethodEnded(nameof(OnAdd));
            }
        }

        /// <summary>
        /// The outer phase shows progress through IsBusy; the confirmation callback shows and hides
        /// its own loader.
        /// </summary>
        protected override async void OnDelete(KeyUserAccessRightsVm model)
        {
            try
            {
                LogMethodStarted(nameof(OnDelete));
                IsBusy = true;
                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    // A preset still referenced by any key user cannot be deleted; the user gets a
                    // warning and no confirmation popup appears.
                    if (await context.KeyUsers.AnyAsync(d => d.KeyUserAccessRightsId == model.Id))
                    {
                        await _pageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.AccessRightsDeleteRestriction, AppResource.Ok);
                        return;
                    }
                }

                // The prompt shows the question, then the preset name in bold, or "-" when the
                // name is null.
                var options = new InfoActionOptions
                {
                    Title = AppResource.Delete,
                    Text = new FormattedString
                    {
                        Spans = { new Span { Text = $"{AppResource.SureDeleteAccessRightRule}\n\n" }, new Span { Text = $"{model.Name ?? "-"}\n", FontAttributes = FontAttributes.Bold } }
                    },
                    ActionButtonText = AppResource.Delete,
                    CancelButtonText = AppResource.Cancel,
                    Callback = async result =>
                    {
                        try
                        {
                            ShowLoader();
                            if (!result)
                            {
                                return;
                            }

                            await using (var innerContext = _contextFactory.CreateEvvirenDbContext())
                            {
                                // The preset and all of its control-point bindings are removed in
                                // one context, so the single CommitAsync stores both removals
                                // together.
                                innerContext.KeyUsersAccessRights.Remove(model.DbEntity);

                                var bindings = await _bindControlPointService.GetFullByAccessRightId(innerContext, model.Id);
                                innerContext.Bindings.RemoveRange(bindings);

                                await innerContext.CommitAsync();
                                // The event is published only after the commit succeeds; the model
                                // is then removed from both the visible Items and the unfiltered
                                // InitialData so a later search cannot bring it back.
                                _eventAggregator.GetEvent<AccessRightDeletedEvent>().Publish(model.Id);
                                Items.Remove(model);
                                InitialData.Remove(model);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogError(ex);
                        }
                        finally
                        {
                            HideLoader();
                        }
                    }
                };
                await _navigationService.NavigateAsync(nameof(Views.Popups.InfoActionPopup),
                    ("InfoActionOptions", options)); 
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                // Reset when navigation to the popup returns; the callback's own work is tracked
                // by its loader.
                IsBusy = false;
                LogMethodEnded(nameof(OnDelete));
            }
        }

        /// <summary>
        /// Despite the name, renaming opens the binding page with the chosen preset, the same page
        /// a normal selection opens.
        /// </summary>
        protected override async void OnRename(KeyUserAccessRightsVm model)
        {
            try
            {
                LogMethodStarted(nameof(OnRename));
                await _navigationService.NavigateAsync(nameof(Views.AccessRight.KeyAccessBindCPPage), new NavigationParameters
                {
                    {nameof(KeyUserAccessRightsVm), model}
                });
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded(nameof(OnRename));
            }
        }

        /// <summary>
        /// Cloning is subject to the same preset limit as adding, and the popup collects the new
        /// name and description before anything is written.
        /// </summary>
        protected override async void OnClone(KeyUserAccessRightsVm model)
        {
            try
            {
                LogMethodStarted(nameof(OnClone));
                ShowLoader();
                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    if (await context.IsReachLimitAsync<KeyUserAccessRights>())
                    {
                        var limitOptions = await _limitsProvider.GetAsync();
                        await _pageDialogService.DisplayAlertAsync(AppResource.LimitReached,
                            string.Format(AppResource.LimitReachedDescription, AppResource.AccessRight, limitOptions.AccessRightsPresetCapacity),
                            AppResource.Ok);
                        return;
                    }
                }

                var options = new AddEditUserAccessPopupOptions
                {
                    Callback = async (value, desc) =>
                    {
                        try
                        {
                            ShowLoader();
                            await using(var innerContext = _contextFactory.CreateEvvirenDbContext())
                            {
                                // The copy is mapped from the source view model and its Id is
                                // reset to 0 so it is inserted as a new row; the first commit
                                // assigns the Id that the copied bindings need.
                                var entity = _mapper.Map<KeyUserAccessRights>(model);
                                entity.Id = 0;
                                entity.Name = value;
                                entity.Description = desc;
                                await innerContext.KeyUsersAccessRights.AddAsync(entity);
                                await innerContext.CommitAsync();

                                // All bindings of every preset are loaded so the internal
                                // control-point ids already in use can be collected.
                                var allBindings = await innerContext.Bindings.ToListAsync();
                                // The source preset's bindings are reused as the copies: each gets
                                // Id 0 and is pointed at the new preset.
                                var bindings = await _bindControlPointService.GetFullByAccessRightId(innerContext, model.Id);
                                if (bindings != null && bindings.Any())
                                {
                                    var ids = allBindings.Select(x => x.ControlPointInternalId).ToList();
                                    foreach (var binding in bindings)
                                    {
                                        binding.Id = 0;
                                        binding.KeyUserAccessRightsId = entity.Id;
                                        // The list of used ids is passed on each pass, and every
                                        // id handed out is added to it, so two copied bindings do
                                        // not get the same id; when no free id is returned, the
                                        // binding keeps the source's internal id.
                                        var notExisted = TcpHelper.GetFreeId(ids.ToArray());
                                        if (notExisted != null)
                                        {
                                            binding.ControlPointInternalId = notExisted.Value;
                                            ids.Add(notExisted.Value);
                                        }
                                    }

                                    await innerContext.Bindings.AddRangeAsync(bindings);
                                    await innerContext.CommitAsync();
                                }

                                // The saved entity is mapped back, so the new list row carries the
                                // database Id.
                                var p = _mapper.Map<KeyUserAccessRightsVm>(entity);
                                Items.Add(p);

                                // InitialData may still be null if no load has filled it, so it is
                                // created before the clone is added.
                                if (InitialData == null)
                                {
                                    InitialData = new List<KeyUserAccessRightsVm>();
                                }
                                
                                InitialData.Add(p);
                            }
                        }
                        finally
                        {
                            HideLoader();
                        }
                    }
                };
                await _navigationService.NavigateAsync(nameof(Views.Popups.AddEditUserAccessPopup), (nameof(AddEditUserAccessPopupOptions), options));
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                // Hides the loader shown at the start, whether the limit stopped the clone or the
                // popup was opened.
                HideLoader();
                LogMethodEnded(nameof(OnClone));
            }
        }
        
        /// <summary>
        /// The base value is set first, so the selection is stored even when no navigation follows;
        /// setting null only clears it.
        /// </summary>
        public override KeyUserAccessRightsVm SelectedItem
        {
            get => base.SelectedItem;
            set
            {
                base.SelectedItem = value;

                if (value == null) return;
                
                // When the list was opened to pick a preset for a key user, the choice goes back
                // to that page; otherwise the preset opens for editing. The navigation tasks are
                // not awaited because a property setter cannot await.
                if (FromKeyUser)
                {
                    _navigationService.GoBackAsync(new NavigationParameters {{nameof(KeyUserAccessRightsVm), value}});
                }
                else
                {
                    _navigationService.NavigateAsync(nameof(Views.AccessRight.KeyAccessBindCPPage), new NavigationParameters{{nameof(KeyUserAccessRightsVm), value}});
                }
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(OnNavigatedTo));
                // Another page signals changed presets with this key; the reload is not awaited,
                // and InitializeAsync's IsBusy guard skips it if a load is already running.
                if (parameters.ContainsKey("access_updated"))
                {
                    InitializeAsync(null).ConfigureAwait(false);
                }

                // A preset returned from the binding page while picking for a key user is passed
                // one more page back, and base handling is skipped.
                if (parameters.TryGetValue(nameof(KeyUserAccessRightsVm), out KeyUserAccessRightsVm vm) && FromKeyUser)
                {
                    _navigationService.GoBackAsync(new NavigationParameters { { nameof(KeyUserAccessRightsVm), vm } });
                    return;
                }
                
                base.OnNavigatedTo(parameters);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded(nameof(OnNavigatedTo));
            }
        }
        
        /// <summary>
        /// IsBusy stops overlapping loads: a second call during a load returns at once, and the
        /// finally block still resets IsBusy.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(InitializeAsync));

                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;
                await using (var context = _contextFactory.CreateEvvirenDbContext()) {
                    var sourceData = await context.KeyUsersAccessRights.ToListAsync();
                
                    if (sourceData != null)
                    {
                        // Both lists are replaced as a whole, so any search text applied before
                        // the reload no longer filters Items.
                        InitialData = _mapper.Map<List<KeyUserAccessRightsVm>>(sourceData);
                        Items = new ObservableCollection<KeyUserAccessRightsVm>(InitialData);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded(nameof(InitializeAsync));
            }
        }
        
        /// <summary>
        /// Converts upload progress into a whole percentage, but only when the sender is a
        /// time-schedule package. For example, 3 uploaded of 8 gives 300 / 8.0 = 37.5, which
        /// Math.Round rounds to 38 by its default round-half-to-even rule.
        /// </summary>
        private void SyncServiceOnItemUploaded(object sender, EventArg<(int uploaded, int total)> e)
        {
            switch (sender)
            {
                case Models.Controller.TimeSchedulePackage _:
                    LoadingHelper.ProgressUpdated((int)Math.Round(100 * e.Data.uploaded / (double)e.Data.total));
                    break;
            }
        }
    }
}
