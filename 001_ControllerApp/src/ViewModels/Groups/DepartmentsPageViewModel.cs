/*
 * Lists departments from the local database and lets the user add, rename and delete them through
 * popup pages. It keeps two lists in step: InitialData holds every loaded department and Items
 * holds the ones shown, which the base search class filters with SearchFilter. InitializeAsync
 * fills both lists. Each popup callback opens its own short-lived database context, commits, and
 * then updates the in-memory lists. Selecting a department either returns it to the calling page
 * or opens the group mode page for it, depending on FromKeyUser.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Helpers;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Serilog;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Groups
{
    public class DepartmentsPageViewModel : SearchViewModelBase<DepartmentVm>
    {
        readonly INavigationService _navigationService;
        readonly IMapper _mapper;
        readonly IPageDialogService _pageDialogService;
        readonly IEvvirenDbContextFactory _contextFactory;

        public DepartmentsPageViewModel(INavigationService navigationService, IMapper mapper, IPageDialogService pageDialogService, IEvvirenDbContextFactory contextFactory, IUserDialogs userDialogs) : base(userDialogs)
        {
            _mapper = mapper;
            _pageDialogService = pageDialogService;
            _contextFactory = contextFactory;
            _navigationService = navigationService;
            // Case-insensitive substring match on the name: with SearchText "sal", a department
            // named "Sales" matches.
            SearchFilter = x => x.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase);
        }

        protected override async void OnAdd()
        {
            try
            {
                LogMethodStarted();

                var option = new SimpleAddEditOptions
                {
                    FormattedTitle = Resources.AppResource.AddNew,
                    FormattedDescription = Resources.AppResource.DepartmentsAddDescription,
                    EntryPlaceholder = Resources.AppResource.DepartmentName,
                    RequiredValidationMessage = Resources.ValidationResource.NameReq,
                    TaskCallback = async value =>
                    {
                        // Each callback creates its own context and disposes it when the callback
                        // returns, so no context outlives a single operation.
                        await using var context = _contextFactory.CreateEvvirenDbContext();

                        var model = new Department() {Name = value};
                        await context.Departments.AddAsync(model);
                        // The entity is committed before mapping, so the view model is built from
                        // the entity as it stands after saving.
                        await context.CommitAsync();
                        // Both lists may still be null if no data was loaded. The new item goes
                        // into Items for display and into InitialData so the displayed and full
                        // lists stay in step.
                        Items ??= new ObservableCollection<DepartmentVm>();
                        var departmentVm = _mapper.Map<DepartmentVm>(model);
                        Items.Add(departmentVm);
                        InitialData ??= new List<DepartmentVm>();
                        InitialData.Add(departmentVm);

                        return new XamBasePacket.Bases.Response(true);
                    },
                };

                await _navigationService.NavigateAsync("SimpleAddEditPopup", ("SimpleAddEditOptions", option));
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

        protected override async void OnDelete(DepartmentVm model)
        {
            try
            {
                LogMethodStarted();
                // The busy flag covers the key-user count query and is cleared in finally once the
                // popup navigation returns.
                IsBusy = true;


                var args = new InfoActionOptions
                {
                    Title = Resources.AppResource.Delete,
                    Text = new FormattedString{Spans = {new Span{Text = Resources.AppResource.SureDeleteDepartment + "\n\n"},
                                new Span{Text = $"{model.Name ?? "-"}", FontAttributes = FontAttributes.Bold}}},
                    ActionButtonText = Resources.AppResource.Delete,
                    CancelButtonText = Resources.AppResource.Cancel,
                    Callback = (async value =>
                    {
                        // False means the user declined, so nothing is removed.
                        if (!value)
                            return;

                        await using var context = _contextFactory.CreateEvvirenDbContext();
                        // Remove on this new context attaches the detached DbEntity and marks it
                        // deleted. The in-memory lists change only after the commit returns.
                        context.Departments.Remove(model.DbEntity);
                        await context.CommitAsync();
                        Items.Remove(model);
                        InitialData.Remove(model);
                    })
                };

                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    // Counts key users assigned to this department so the confirmation can warn
                    // about them.
                    var keyUsersCount = await context.KeyUsers.CountAsync(d => d.DepartmentId == model.Id);
                    if (keyUsersCount > 0)
                    {
                        // Index 1 places the warning between the confirmation question and the
                        // bold name. With 3 key users, the format string receives 3.
                        args.Text.Spans.Insert(1, new Span{Text = $"{string.Format(Resources.AppResource.CardholdersInGroup, keyUsersCount)}\n{Resources.AppResource.ConfirmDeleteCardholdersGroup}\n\n"});
                    }
                }

                await _navigationService.NavigateAsync("InfoActionPopup", ("InfoActionOptions", args));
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

        protected override async void OnRename(DepartmentVm model)
        {
            try
            {
                LogMethodStarted();

                var option = new SimpleAddEditOptions
                {
                    FormattedTitle = Resources.AppResource.Rename,
                    FormattedDescription = Resources.AppResource.DepartmentsAddDescription,
                    RequiredValidationMessage = Resources.ValidationResource.NameReq,
                    EntryText = model.Name,
                    EntryPlaceholder = Resources.AppResource.DepartmentName,
                    Callback = async value =>
                    {
                        await using var context = _contextFactory.CreateEvvirenDbContext();

                        // The department itself is excluded, so renaming it to its current name is
                        // not treated as a duplicate.
                        var departmentWithSameName = await context.Departments.AnyAsync(d => d.Name == value && d.Id != model.Id);
                        if (departmentWithSameName)
                        {
                            // On a duplicate, the alert is shown and the method returns before
                            // anything is changed.
                            await _pageDialogService.DisplayAlertAsync(Resources.AppResource.Waring, Resources.ValidationResource.NameAlreadyExist, Resources.AppResource.Ok);
                            return;
                        }

                        // Both the view model and its entity get the new name, so the list shows
                        // what is saved.
                        model.DbEntity.Name = model.Name = value;
                        context.Departments.Update(model.DbEntity);
                        await context.CommitAsync();
                    }
                };

                await _navigationService.NavigateAsync("SimpleAddEditPopup", ("SimpleAddEditOptions", option));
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

        public override DepartmentVm SelectedItem
        {
            get => base.SelectedItem;
            set
            {
                base.SelectedItem = value;
                // A null selection causes no navigation.
                if (value != null)
                {
                    // When opened from a key user, the chosen department is handed back to the
                    // previous page instead of opening its groups.
                    if (FromKeyUser)
                        _navigationService.GoBackAsync(new NavigationParameters{{"DepartmentVm", value}});
                    else
                        _navigationService.NavigateAsync("GroupModePage", new NavigationParameters {{"ParentItem", value}});
                }
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();

                // Prevents overlapping loads. Returning here still runs the outer finally, so the
                // end is logged.
                if (IsBusy)
                    return;

                try
                {
                    IsBusy = true;
                    // Task.Run moves the query off the calling thread.
                    var departments = await Task.Run(async () =>
                    {
                        await using var context = _contextFactory.CreateEvvirenDbContext();
                        return await context.Departments.ToListAsync();
                    });
                       
                    // If the query yields null, the existing lists are left as they were.
                    if (departments != null)
                    {
                        InitialData = _mapper.Map<List<DepartmentVm>>(departments);
                        // Items is a new collection copied from InitialData, so changing Items
                        // leaves InitialData complete.
                        Items = new ObservableCollection<DepartmentVm>(InitialData);
                    }
                }
                finally
                {
                    IsBusy = false;
                }
                // The base initialization runs only after the lists are filled.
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
    }
}
