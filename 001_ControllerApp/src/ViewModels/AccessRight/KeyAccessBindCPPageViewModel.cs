/*
 * Edits one key-user access right, its name and description, together with the schedule bound to
 * each control point for that right. InitializeAsync loads the locations for the picker and the
 * control points with their schedules into InitialData and Items. Picking a row opens
 * SchedulersPage, and OnNavigatedTo takes the chosen schedule back and marks the row changed;
 * OnClone copies one row's schedule to every row in Items. OnOk validates and saves the access
 * right first, then writes bindings for the changed rows and navigates back. A ScheduleUpdateEvent
 * subscription keeps schedule names current until Destroy removes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using ControllerSubModule.Resources;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using ControllerApp.Entities;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.AccessRight
{
    public class KeyAccessBindCPPageViewModel : SearchViewModelBase<ControlPointVm, LocationVm>, IDestructible
    {
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly INavigationService _navigationService;
        private readonly IControlPointService _controlPointService;
        private readonly IPageDialogService _dialogService;
        private readonly IMapper _mapper;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Set only after the access right itself has been committed in OnOk; OnNavigatedFrom reads
        /// it to tell the previous page that something was saved.
        /// </summary>
        private bool _updated;
        private string _name;
        private string _description;
        /// <summary>
        /// The access right being edited; its Id is the KeyUserAccessRightsId of every binding read
        /// or written here.
        /// </summary>
        private KeyUserAccessRightsVm _parentItem;
        private string _pageTitle;
        private DelegateCommand _okCommand;

        public KeyAccessBindCPPageViewModel(INavigationService navigationService,
            IMapper mapper, IControlPointService controlPointService,
            IPageDialogService dialogService, IEventAggregator eventAggregator,
            IPageDialogService pageDialogService, IEvvirenDbContextFactory contextFactory,
            IUserDialogs dialogs) :
            base(dialogs)
        {
            _navigationService = navigationService;
            _mapper = mapper;
            _controlPointService = controlPointService;
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _contextFactory = contextFactory;

            // Case-insensitive substring match on the row name, so a search text of "gate" keeps a
            // row named "Main Gate".
            SearchFilter = x => x.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase);
            // Paired with Destroy, which removes this same handler.
            _eventAggregator.GetEvent<ScheduleUpdateEvent>().Subscribe(OnScheduleUpdate);
        }

        /// <summary>
        /// Renames the schedule of the first row in Items whose schedule has the same Id as the
        /// updated one; a null event payload or a row without a schedule is ignored.
        /// </summary>
        private void OnScheduleUpdate(KeyAccessScheduleVm obj)
        {
            if (obj == null)
            {
                return;
            }

            ControlPointVm vm = Items.FirstOrDefault(z => z.KeyAccessSchedule != null
            && z.KeyAccessSchedule.Id == obj.Id);
            if (vm?.KeyAccessSchedule != null)
            {
                vm.KeyAccessSchedule.Name = obj.Name;
            }
        }

        /// <summary>
        /// Required rejects a null, empty or whitespace-only name.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = nameof(ValidationResource.NameReq))]
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public KeyUserAccessRightsVm ParentItem
        {
            get => _parentItem;
            set => SetProperty(ref _parentItem, value);
        }

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        /// <summary>
        /// Opening the schedule picker needs a parent access right; the row is passed out here and
        /// returns with the chosen schedule through OnNavigatedTo under the keys "ControlPointVm"
        /// and "KeyAccessScheduleVm".
        /// </summary>
        public override ControlPointVm SelectedItem
        {
            get => base.SelectedItem;
            set
            {
                base.SelectedItem = value;

                if (value != null && ParentItem != null)
                {
                    _navigationService.NavigateAsync(nameof(Views.AccessRight.SchedulersPage),
                        new NavigationParameters
                        {
                            {"ControlPointVm", value},
                            {"PageTitle", PageTitle},
                            {"SelectionMode", true}
                        });
                }
            }
        }

        /// <summary>
        /// Created once on first use; ObservesProperty re-checks CanExecute whenever IsBusy
        /// changes, so the button is disabled while the page loads.
        /// </summary>
        public DelegateCommand OkCommand => _okCommand ?? (_okCommand = new DelegateCommand(OnOk, () => !IsBusy)
            .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Exceptions are logged by the catch below and then the page still navigates back; the
        /// early returns for an invalid model or a duplicate name leave the method before that
        /// navigation.
        /// </summary>
        private async void OnOk()
        {
            try
            {
                LogMethodStarted();

                if (!IsModelValid())
                {
                    return;
                }

                ShowLoader();

                await using var context = _contextFactory.CreateEvvirenDbContext();

                // The parent's own Id is excluded, so saving right 5 again under its current name
                // passes, while taking a name held by another right fails.
                if (await context.KeyUsersAccessRights.AnyAsync(d => d.Name == Name && d.Id != ParentItem.Id))
                {
                    DisplayError(ValidationResource.NameAlreadyExist);
                    return;
                }

                ParentItem.Name = Name;
                ParentItem.Description = Description;

                // An Id of 0 marks a right not yet stored, so it is added rather than updated.
                if (ParentItem.Id == 0)
                {
                    await context.KeyUsersAccessRights.AddAsync(ParentItem.DbEntity);
                }
                else
                {
                    context.KeyUsersAccessRights.Update(ParentItem.DbEntity);
                }

                await context.CommitAsync().WrapTaskWithExceptionHandling(this, false);
                // Copied back after the commit because the bindings below use ParentItem.Id; for a
                // new right it was 0 until now.
                ParentItem.Id = ParentItem.DbEntity.Id;

                _updated = true;

                // Only rows marked IsChanged are written, those a filter hides too. A changed row
                // without a schedule, as a clone of an empty row leaves it, loses its binding.
                foreach (var controlPointVm in InitialData.Where(x => x.IsChanged))
                {
                    // Bindings of this control point for every access right are loaded, not only
                    // this one's.
                    IQueryable<KeyAccessBindControlPoint> query = context.Bindings.Where(x => x.ControlPointId == controlPointVm.Id);

                    var bindings = await query.ToListAsync();

                    var filteredItem = from b in bindings
                        where b.KeyUserAccessRightsId == ParentItem.Id
                        select b;

                    // Internal ids in use on this control point across all access rights, so a new
                    // binding takes a slot no other right holds.
                    int[] controlPointIds = (from b in bindings
                        select b.ControlPointInternalId).ToArray();

                    // This right's binding for the control point, or null when the point was not
                    // bound yet.
                    var bindItem = filteredItem.FirstOrDefault(x => x.ControlPointId == controlPointVm.Id);

                    if (controlPointVm.KeyAccessSchedule != null)
                    {
                        if (bindItem != null)
                        {
                            // An existing binding only gets a new schedule when it already has one
                            // with an Id above 0 that differs; a binding whose schedule Id is 0 or
                            // less keeps it.
                            if (bindItem.KeyAccessScheduleId > 0 &&
                                bindItem.KeyAccessScheduleId != controlPointVm.KeyAccessSchedule.Id)
                            {
                                bindItem.KeyAccessScheduleId = controlPointVm.KeyAccessSchedule.Id;
                            }
                        }
                        else
                        {
                            bindItem = new KeyAccessBindControlPoint
                            {
                                ControlPointId = controlPointVm.Id,
                                KeyUserAccessRightsId = ParentItem.Id,
                                KeyAccessScheduleId = controlPointVm.KeyAccessSchedule.Id
                            };

                            // Looks for a free internal id among 256 slots, starting at 1. When
                            // every slot is used, an alert is shown and the binding is not added.
                            var id = TcpHelper.GetFreeId(controlPointIds, 256, 1);
                            if (id != null)
                            {
                                bindItem.ControlPointInternalId = id.Value;
                            }
                            else
                            {
                                // The alert title is the control point name followed by the error
                                // word, so the user can tell which point ran out of slots.
                                await _dialogService.DisplayAlertAsync(controlPointVm.Name
                                                                       + " " + AppResource.Error,
                                    ErrorResource.TimeScheduleControllerCountError,
                                    AppResource.Cancel);
                                // Only this control point is skipped; the loop goes on with the
                                // other changed rows.
                                continue;
                            }
                        }

                        // New bindings still have Id 0 and are added; existing ones are marked
                        // updated even when the schedule did not change.
                        if (bindItem.Id == 0)
                        {
                            await context.Bindings.AddAsync(bindItem);
                        }
                        else
                        {
                            context.Bindings.Update(bindItem);
                        }
                    }
                    else if (bindItem != null)
                    {
                        // The row has no schedule any more, so its binding for this right is
                        // removed.
                        context.Bindings.Remove(bindItem);
                    }
                }

                // All binding changes from the loop are committed together in this second call,
                // separate from the commit of the access right above.
                await context.CommitAsync();
            }
            catch (Exception ct)
            {
                LogError(ct);
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }

            // Hands the saved right back to the previous page under the key it passed in.
            await _navigationService.GoBackAsync(new NavigationParameters {{"KeyUserAccessRightsVm", ParentItem}});
        }

        /// <summary>
        /// Only opens the confirmation popup; the deletion itself runs in the callback once the
        /// user answers.
        /// </summary>
        protected override async void OnDelete(ControlPointVm model)
        {
            try
            {
                LogMethodStarted();

                var infoActionOptions = new InfoActionOptions
                {
                    Title = AppResource.Delete,
                    Text = AppResource.AreYouSureToDeleteTimeScheduleBind,
                    ActionButtonText = AppResource.Delete,
                    CancelButtonText = AppResource.Cancel,
                    Callback = async value =>
                    {
                        try
                        {
                            // Cancel in the popup leaves everything as it is.
                            if (!value)
                            {
                                return;
                            }

                            // A row without a schedule has no binding to delete.
                            if (model.KeyAccessSchedule == null)
                            {
                                return;
                            }

                            ShowLoader();
                            await using var context = _contextFactory.CreateEvvirenDbContext();

                            // Matches the binding by control point, schedule and this access right
                            // together.
                            var bindings = await context.Bindings.Where(x => x.ControlPointId == model.Id
                                                                       && x.KeyAccessScheduleId == model.KeyAccessSchedule.Id
                                                                       && x.KeyUserAccessRightsId == ParentItem.Id)
                                .ToListAsync();

                            if (!bindings.Any())
                            {
                                await _dialogService.DisplayAlertAsync(AppResource.Waring,
                                    ErrorResource.NoBindingAvailable,
                                    AppResource.Ok);

                                return;
                            }

                            // Only the first matching binding is removed.
                            context.Bindings.Remove(bindings.First());

                            await context.CommitAsync();

                            // The row is the same object in Items and InitialData, so later
                            // filtering or searching does not bring back the removed schedule.
                            model.KeyAccessSchedule = null;
                        }
                        finally
                        {
                            HideLoader();
                        }
                    }
                };

                await _navigationService.NavigateAsync("InfoActionPopup",
                    (nameof(InfoActionOptions), infoActionOptions));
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
        /// Opens a confirmation popup; on confirm, the callback gives every row in Items the
        /// schedule of the chosen row.
        /// </summary>
        protected override async void OnClone(ControlPointVm model)
        {
            try
            {
                LogMethodStarted();

                var infoActionOptions = new InfoActionOptions
                {
                    Title = AppResource.Copy,
                    Text = AppResource.SureCopyCurrentTimeScheduleToScreenCp,
                    ActionButtonText = AppResource.Copy,
                    CancelButtonText = AppResource.Cancel,
                    Callback = value =>
                    {
                        try
                        {
                            // The loader is shown before the answer is checked; the finally block
                            // hides it on cancel too.
                            ShowLoader();

                            if (!value)
                            {
                                return;
                            }

                            var observableCollection = Items;
                            // The model must be a row of Items, as an index of -1 makes the
                            // indexer below throw.
                            var index = observableCollection.IndexOf(model);
                            var keyAccessScheduleVm = observableCollection[index].KeyAccessSchedule;

                            foreach (var controlPointVm in observableCollection)
                            {
                                // Every row gets the same schedule object, which is null when the
                                // chosen row has none; rows hidden by the search or picker filter
                                // are not in Items and keep theirs.
                                controlPointVm.KeyAccessSchedule = keyAccessScheduleVm;
                                controlPointVm.IsChanged = true;
                            }

                            // Items is replaced with a new collection holding the same row
                            // objects, not edited in place.
                            Items = new ObservableCollection<ControlPointVm>(observableCollection);
                        }
                        finally
                        {
                            HideLoader();
                        }
                    }
                };

                await _navigationService.NavigateAsync("InfoActionPopup",
                    (nameof(InfoActionOptions), infoActionOptions));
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

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();

                // Stops a second load while one is running; IsBusy also disables OkCommand until
                // the finally block clears it.
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                if (parameters.TryGetValue("KeyUserAccessRightsVm", out KeyUserAccessRightsVm vm))
                {
                    ParentItem = vm;
                }

                await using var context = _contextFactory.CreateEvvirenDbContext();

                List<Location> locations = await context.Locations.ToListAsync();
                if (locations != null)
                {
                    // Locations fill the picker that PickerFilter uses to narrow rows by location.
                    PickerItems = _mapper.Map<List<LocationVm>>(locations);
                }

                // Without a right in the navigation parameters, a new one is edited.
                ParentItem ??= new KeyUserAccessRightsVm();

                // A right named "Staff" gives the title "Staff"; a new right with no name shows
                // the new-rule text.
                PageTitle = !string.IsNullOrEmpty(ParentItem.Name) ? ParentItem.Name : AppResource.NewAccessRule;

                Name = ParentItem.Name;
                Description = ParentItem.Description;

                List<Entities.ControlPoint> items = await _controlPointService.GetAllWithSchedules(context, ParentItem.Id);

                if (items != null)
                {
                    // Items is built from InitialData, so both lists hold the same row objects and
                    // a change to a row shows in both.
                    InitialData = _mapper.Map<List<ControlPointVm>>(items);
                    Items = new ObservableCollection<ControlPointVm>(InitialData);
                }
            }
            catch (Exception x)
            {
                LogError(x);
                // Load errors are shown to the user as well as logged.
                DisplayError(x, ErrorResource.UnknownError, true);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();

                // Both keys are present only on the way back from the schedule picker opened in
                // SelectedItem.
                if (parameters.TryGetValue("KeyAccessScheduleVm",
                        out KeyAccessScheduleVm vm) &&
                    parameters.TryGetValue("ControlPointVm",
                        out ControlPointVm cp))
                {
                    var observableCollection = Items;
                    // cp is expected to be the row passed out by SelectedItem, so IndexOf finds it
                    // in Items.
                    var index = observableCollection.IndexOf(cp);

                    observableCollection[index].KeyAccessSchedule = vm;
                    // Marks the row so OnOk writes its binding.
                    observableCollection[index].IsChanged = true;

                    Items = new ObservableCollection<ControlPointVm>(observableCollection);

                    // The return path skips the base handling and the FromKeyUser read below.
                    return;
                }

                // Stores the FromKeyUser parameter in the base-class field; it stays at its
                // default when the key is absent.
                parameters.TryGetValue("FromKeyUser", out FromKeyUser);
                base.OnNavigatedTo(parameters);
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

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();

                if (_updated)
                {
                    // The previous page receives "access_updated" only after a successful save of
                    // the access right.
                    parameters.Add("access_updated", true);
                }

                base.OnNavigatedFrom(parameters);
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
        /// Only the first validation error is shown.
        /// </summary>
        protected override void DisplayValidationErrors() => DisplayFirstValidationError();

        /// <summary>
        /// The base call fills ErrorText, which is then shown in an alert on the main thread.
        /// </summary>
        protected override void DisplayFirstValidationError()
        {
            base.DisplayFirstValidationError();

            Device.BeginInvokeOnMainThread(() =>
            {
                _pageDialogService.DisplayAlertAsync(null, base.ErrorText, AppResource.Ok);
            });
        }

        /// <summary>
        /// The alert is queued on the main thread so it can be called from the async save path; the
        /// base handling runs after it is queued.
        /// </summary>
        public override void DisplayError(string error)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _pageDialogService.DisplayAlertAsync(AppResource.Waring , error, AppResource.Ok);
            });

            base.DisplayError(error);
        }

        /// <summary>
        /// Keeps rows whose LocationId equals the Id of the location chosen in the picker.
        /// </summary>
        protected override bool PickerFilter(ControlPointVm item) => item.LocationId == SelectedPickerItem.Id;

        /// <summary>
        /// Removes the ScheduleUpdateEvent handler added in the constructor, so the view model no
        /// longer reacts to schedule renames.
        /// </summary>
        public void Destroy() => _eventAggregator.GetEvent<ScheduleUpdateEvent>().Unsubscribe(OnScheduleUpdate);
    }
}
