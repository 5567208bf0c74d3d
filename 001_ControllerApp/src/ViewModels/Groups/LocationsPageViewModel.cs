/*
 * Keeps a searchable list of locations in sync with the database: it loads every location once,
 * maps each to a LocationVm, and holds them in InitialData (the full list) and Items (the bound
 * list). Add, rename and delete each open a popup through the navigation service, and the popup's
 * callback makes the database change on a fresh context that is disposed afterwards. The lists are
 * updated only after a successful commit. When the page is opened with "fromCP" set to true,
 * picking a location goes back to the previous page and passes that location along.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Microsoft.EntityFrameworkCore;
using Prism.Navigation;
using Xamarin.Forms;
using XamBasePacket.Bases;

namespace ControllerApp.ViewModels.Groups
{
    public class LocationsPageViewModel: SearchViewModelBase<LocationVm>
    {
        private readonly INavigationService _navigationService;
        private readonly IMapper _mapper;
        private readonly IEvvirenDbContextFactory _contextFactory;
        /// <summary>
        /// Set only in OnNavigatedTo from the "fromCP" parameter; when true, the SelectedItem
        /// setter returns to the previous page instead of staying here.
        /// </summary>
        private bool _fromCp;

        public LocationsPageViewModel(
            INavigationService navigationService, 
            IMapper mapper, 
            IEvvirenDbContextFactory contextFactory, 
            IUserDialogs dialogs) : base(dialogs) {
            _mapper = mapper;
            _contextFactory = contextFactory;
            _navigationService = navigationService;
            // The lambda reads SearchText each time it runs, so it always uses the current text,
            // not the text at construction. It matches any part of the name, ignoring case; for
            // example "hall" matches "Main Hall".
            SearchFilter = (x) => x.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Because this is async void, nothing can observe its exceptions, so any exception thrown
        /// while it builds and opens the popup is logged here.
        /// </summary>
        protected override async void OnAdd() {
            try { 
                LogMethodStarted(nameof(OnAdd));
                var popup = new SimpleAddEditOptions {
                    FormattedTitle = AppResource.AddNew,
                    FormattedDescription = AppResource.LocationAddDescription,
                    RequiredValidationMessage = ValidationResource.NameReq,
                    EntryPlaceholder = AppResource.LocationName,
                    TaskCallback = async (textValue) => {
                        // Each save gets its own context, and the finally disposes it even when
                        // AddAsync or CommitAsync throws.
                        var context = _contextFactory.CreateEvvirenDbContext();
                        try { 
                            var entity = new Location {
                                Name = textValue
                            };

                            await context.Locations.AddAsync(entity);
                            await context.CommitAsync();

                            // Items or InitialData can still be null if loading has not run or
                            // failed, so each is created on demand before the new location is
                            // added.
                            if (Items == null)
                                Items = new ObservableCollection<LocationVm>();

                            // The same LocationVm instance goes into both lists, which lets
                            // OnDelete remove it from each by reference.
                            var result = _mapper.Map<LocationVm>(entity);
                            Items.Add(result);

                            if (InitialData == null)
                                InitialData = new List<LocationVm>();

                            InitialData.Add(result);
                            return new Response(true);
                        }
                        finally {
                            await context.DisposeAsync();
                        }
                    }
                };

                await _navigationService.NavigateAsync("SimpleAddEditPopup", (nameof(SimpleAddEditOptions), popup));
            }
            catch (Exception e) {
                LogError(e, nameof(OnAdd));
            }
            finally {
                LogMethodEnded(nameof(OnAdd));
            }
        }

        /// <summary>
        /// First builds the confirmation popup, then counts the control points that use this
        /// location, adds a warning when there are any, and only then shows the popup.
        /// </summary>
        protected override async void OnDelete (LocationVm model) {
            try {
                LogMethodStarted(nameof(OnDelete));
                
                var popup = new InfoActionOptions {
                    Title = AppResource.Delete,
                    Text = new FormattedString {
                        Spans = {
                            new Span {Text = $"{AppResource.SureDeleteLocation}\n\n"},
                            new Span {Text = $"{model.Name??"-"}\n", FontAttributes = FontAttributes.Bold},
                        }
                    },
                    ActionButtonText = AppResource.Delete,
                    CancelButtonText = AppResource.Cancel,
                    Callback = async (value) => { 
                        try {
                            // The loader is shown before the answer is checked, so a cancel also
                            // briefly shows it; the outer finally always hides it.
                            ShowLoader();
                            if (!value)
                                return;

                            var context = _contextFactory.CreateEvvirenDbContext();
                            try { 
                                // Removing model.DbEntity on a new context attaches that entity
                                // and marks it deleted. The delete runs on CommitAsync.
                                context.Locations.Remove(model.DbEntity);
                                await context.CommitAsync();

                                // These removals run only after the commit succeeds; if it throws,
                                // the location stays in both lists.
                                Items.Remove(model);
                                InitialData.Remove(model);
                            }
                            finally {
                                await context.DisposeAsync();
                            }
                        }
                        finally {
                            HideLoader();
                        }
                    }
                };

                // This separate context is used only for the count and is disposed before the
                // popup opens.
                var context = _contextFactory.CreateEvvirenDbContext();

                try {
                    var count = await context.ControlPoints.CountAsync(d => d.LocationId == model.Id);

                    // Inserted at index 1, between the question and the name. For example, a count
                    // of 3 gives the question, then DevicesInGroup formatted with 3, then the bold
                    // name.
                    if (count > 0)
                        popup.Text.Spans.Insert(1, new Span { Text = $"{string.Format(AppResource.DevicesInGroup, count)}\n\n" });
                }
                finally {
                    await context.DisposeAsync();
                }

                await _navigationService.NavigateAsync("InfoActionPopup", (nameof(InfoActionOptions), popup));
            }
            catch (Exception e) {
                LogError(e, nameof(OnDelete));
            }
            finally {
                LogMethodEnded(nameof(OnDelete));
            }
        }

        protected override async void OnRename(LocationVm model) {
            try { 
                LogMethodStarted(nameof(OnRename));
                var popup = new SimpleAddEditOptions {
                    FormattedTitle = AppResource.Rename,
                    FormattedDescription = AppResource.LocationAddDescription,
                    EntryText = model.Name,
                    EntryPlaceholder = AppResource.LocationName,
                    RequiredValidationMessage = ValidationResource.NameReq,
                    TaskCallback = async (value) => { 
                        var context = _contextFactory.CreateEvvirenDbContext();
                        try {
                            // The new name is written to both the view model and its entity.
                            // Update marks the entity as modified on this fresh context, so
                            // CommitAsync saves it.
                            model.Name = model.DbEntity.Name = value;
                            context.Locations.Update(model.DbEntity);
                            await context.CommitAsync();
                            return new Response(true);
                        }
                        finally {
                            await context.DisposeAsync();
                        }
                    }
                };

                await _navigationService.NavigateAsync("SimpleAddEditPopup", (nameof(SimpleAddEditOptions), popup));
            }
            catch (Exception e) {
                LogError(e, nameof(OnRename));
            }
            finally {
                LogMethodEnded(nameof(OnRename));
            }
        }

        public override LocationVm SelectedItem {
            get => base.SelectedItem;
            set {
                base.SelectedItem = value;
                // The value is passed back only for a real selection while the page was opened
                // from a control point; setting null just clears the selection.
                if (value != null && _fromCp) {
                    var navigationParameters = new NavigationParameters
                    {
                        { "LocationVm", value }
                    };

                    // Not awaited, so the setter returns before navigation finishes. The chosen
                    // location travels under the "LocationVm" key.
                    _navigationService.GoBackAsync(navigationParameters);
                }
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters) {
            try { 
                LogMethodStarted(nameof(OnNavigatedTo));
                // If the parameter is missing or is not a bool, _fromCp keeps its previous value.
                if (parameters.TryGetValue("fromCP", out bool result)) {
                    _fromCp = result;
                }

                base.OnNavigatedTo(parameters);
            }
            catch (Exception e) {
                LogError(e, nameof(OnNavigatedTo));
            }
            finally {
                LogMethodEnded(nameof(OnNavigatedTo));
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters) {
            try { 
                LogMethodStarted(nameof(InitializeAsync));
                // Stops a second load from starting while one is running; the inner finally resets
                // IsBusy even if the query fails.
                if (IsBusy)
                    return;

                try { 
                    IsBusy = true;

                    // Task.Run moves the query and the context's lifetime off the calling thread.
                    // The calling thread resumes with the result once it is done.
                    var items = await Task.Run(async () => {
                        var context = _contextFactory.CreateEvvirenDbContext();
                        try { 
                            return await context.Locations.ToListAsync();
                        }
                        finally {
                            await context.DisposeAsync();
                        }
                    });

                    // Both lists are replaced together. The ObservableCollection copies
                    // InitialData into a separate list that holds the same LocationVm objects, so
                    // the two lists can differ in content but share their items.
                    if (items != null) {
                        InitialData = _mapper.Map<List<LocationVm>>(items);
                        Items = new ObservableCollection<LocationVm>(InitialData);
                    }
                }
                finally { 
                    IsBusy = false;
                }
            }
            catch (Exception e) {
                LogError(e, nameof(InitializeAsync));
            }
            finally {
                LogMethodEnded(nameof(InitializeAsync));
            }
        }
    }
}
