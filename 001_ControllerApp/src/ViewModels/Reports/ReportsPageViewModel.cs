/*
 * Lists the saved report settings and runs, opens, adds, renames and deletes them. InitializeAsync
 * reads every ReportSettings row on a worker thread and maps the rows into Reports. Delete and
 * rename open popups whose callbacks write to the database through a new context each time.
 * Reports is also kept current by a ReportSettingsUpdated subscription, active from construction
 * until Destroy, and by a reload when the page is navigated to with "updated" set to true. Every
 * command is disabled while IsBusy is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using ControllerApp.Events;
using Prism.Services;
using XamBasePacket.Bases;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Reports
{
    public class ReportsPageViewModel : EvvirenViewModelBase, IDestructible
    {
        private readonly INavigationService _navigationService;
        private readonly IMapper _mapper;
        private readonly IControllerSyncService _controllerSyncService;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IEventAggregator _eventAggregator;

        public ReportsPageViewModel(INavigationService navigationService,
            IMapper mapper,
            IControllerSyncService controllerSyncService,
            IEvvirenDbContextFactory contextFactory,
            IEventAggregator eventAggregator,
            IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
            _mapper = mapper;

            _controllerSyncService = controllerSyncService;
            _contextFactory = contextFactory;
            _eventAggregator = eventAggregator;
            // ThreadOption.UIThread makes the handler change the ObservableCollection on the UI
            // thread. Destroy removes this subscription.
            _eventAggregator.GetEvent<ReportSettingsUpdated>().Subscribe(OnReportSettingsUpdated, ThreadOption.UIThread);
        }

        private ObservableCollection<ReportSettingsVm> _reports;
        public ObservableCollection<ReportSettingsVm> Reports
        {
            get => _reports;
            set => SetProperty(ref _reports, value);
        }

        private DelegateCommand<ReportSettingsVm> _selectCommand;
        /// <summary>
        /// ObservesProperty re-evaluates the !IsBusy check whenever IsBusy changes, so taps are
        /// ignored while a load or save is running.
        /// </summary>
        public DelegateCommand<ReportSettingsVm> SelectCommand =>
            _selectCommand ?? (_selectCommand = new DelegateCommand<ReportSettingsVm>(OnSelect, (arg) => !IsBusy)
                .ObservesProperty(() => IsBusy));

        private async void OnSelect(ReportSettingsVm arg)
        {
            try
            {
                ShowLoader();
                // A null argument skips navigation, and the loader is still hidden in finally.
                if (arg is { } reportSettingsVm)
                {
                    await _navigationService.NavigateAsync(
                        nameof(Views.Reports.ReportSettingsPage),
                        new NavigationParameters { { nameof(ReportSettingsVm), reportSettingsVm } });
                }
            }
            finally
            {
                HideLoader();
            }
        }

        private DelegateCommand<ReportSettingsVm> _deleteCommand;

        public DelegateCommand<ReportSettingsVm> DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new DelegateCommand<ReportSettingsVm>(OnDelete, (atg) => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Opens a confirmation popup. The delete itself runs in its callback, not in this method.
        /// </summary>
        private async void OnDelete(ReportSettingsVm model)
        {
            try
            {
                LogMethodStarted();
                var informMeOptions = new InfoActionOptions
                {
                    Title = AppResource.Delete,
                    Text = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                // The body is the description, a blank line, then the report name
                                // in bold. A null name is shown as "-".
                                Text = AppResource.DeleteReportPresetDesc + "\n\n"
                            },
                            new Span
                            {
                                Text = (model.Name ?? "-") + "\n",
                                FontAttributes = FontAttributes.Bold
                            }
                        }
                    },
                    ActionButtonText = AppResource.Delete,
                    CancelButtonText = AppResource.Cancel,
                    Callback = async value =>
                    {
                        try
                        {
                            ShowLoader();
                            // A false value means the user cancelled. The return still passes
                            // through finally, which hides the loader.
                            if (!value)
                                return;
                            await using IDataContext context = _contextFactory.CreateEvvirenDbContext();
                            context.ReportSettings.Remove(model.DbEntity);
                            // The item leaves Reports only after the commit succeeds. If the
                            // commit throws, the list keeps the item.
                            await context.CommitAsync();
                            Reports.Remove(model);
                        }
                        finally
                        {
                            HideLoader();
                        }
                    }
                };
                await _navigationService.NavigateAsync("InfoActionPopup", ("InfoActionOptions", informMeOptions));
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

        private DelegateCommand _addCommand;

        public DelegateCommand AddCommand =>
            _addCommand ?? (_addCommand = new DelegateCommand(OnAdd, () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Navigates to the settings page with no parameters, unlike OnSelect, which passes the
        /// chosen ReportSettingsVm.
        /// </summary>
        protected async void OnAdd()
        {
            try
            {
                LogMethodStarted();
                await _navigationService.NavigateAsync(nameof(Views.Reports.ReportSettingsPage));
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

        private DelegateCommand<ReportSettingsVm> _renameCommand;

        public DelegateCommand<ReportSettingsVm> RenameCommand =>
            _renameCommand ?? (_renameCommand = new DelegateCommand<ReportSettingsVm>(OnRename, (arg) => !IsBusy)
                .ObservesProperty(() => IsBusy));

        protected async void OnRename(ReportSettingsVm model)
        {
            try
            {
                LogMethodStarted();
                var simpleAddEditOptions = new SimpleAddEditOptions()
                {
                    FormattedTitle = AppResource.Rename,
                    FormattedDescription = AppResource.RenameReportDescription,
                    EntryText = model.Name,
                    EntryPlaceholder = AppResource.EnterReportName,
                    TaskCallback = async value =>
                    {
                        // The chained assignment gives the view model and its entity the same new
                        // name before the entity is saved.
                        model.DbEntity.Name = model.Name = value;

                        await using IDataContext context = _contextFactory.CreateEvvirenDbContext();
                        context.ReportSettings.Update(model.DbEntity);
                        await context.CommitAsync();
                        // Returns success only after the commit completes. A thrown exception
                        // skips this line.
                        return new Response(true);
                    }
                };
                await _navigationService.NavigateAsync("SimpleAddEditPopup", ("SimpleAddEditOptions", simpleAddEditOptions));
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

        private DelegateCommand<ReportSettingsVm> _runCommand;
        public DelegateCommand<ReportSettingsVm> RunCommand =>
            _runCommand ?? (_runCommand = new DelegateCommand<ReportSettingsVm>(OnRun, (arg) => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// The report runs first and the result page opens only after that. A cancelled run is
        /// caught silently, so it neither logs an error nor navigates.
        /// </summary>
        private async void OnRun(ReportSettingsVm model)
        {
            try
            {
                LogMethodStarted();
                ShowLoader();
                await _controllerSyncService.RunReport(model);
                await _navigationService.NavigateAsync(nameof(Views.Reports.ReportsResultPage),
                    new NavigationParameters() { { nameof(ReportSettingsVm), model } });
            }
            catch (OperationCanceledException)
            {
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

        protected override void OnIsBusyChanged()
        {
            RenameCommand.RaiseCanExecuteChanged();
            AddCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        /// <summary>
        /// IsBusy is true for the whole load, which disables the commands, and finally always
        /// resets it. There is no catch here, so a database error propagates to the caller.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;
                // The query runs on the thread pool, and its context is disposed by await using
                // before the list is returned. The collection is then built after the await.
                var reports = await Task.Run(async () =>
                {
                    await using IDataContext context = _contextFactory.CreateEvvirenDbContext();
                    return await context.ReportSettings.ToListAsync();
                });

                // A null result leaves the current Reports unchanged.
                if (reports is { })
                {
                    Reports = new ObservableCollection<ReportSettingsVm>(
                        _mapper.Map<List<ReportSettingsVm>>(reports));
                }
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The reload runs only when "updated" is present and true. It is started without being
            // awaited, so base navigation handling continues at once.
            if (parameters.TryGetValue<bool>("updated", out bool updated))
            {
                if (updated)
                    InitializeAsync(null).ConfigureAwait(false);
            }
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Applies an add or edit published elsewhere. Adds are appended. Edits replace the item
        /// with the same Id in place, and an edit whose Id is not in the list is appended.
        /// </summary>
        void OnReportSettingsUpdated((ReportSettingsVm reportSettings, bool isAdd) obj)
        {
            if (obj.reportSettings == null)
            {
                Logger.Warning($"{nameof(OnReportSettingsUpdated)} Report is null - isAdd:{obj.isAdd}");
                return;
            }

            if (obj.isAdd)
            {
                Reports.Add(obj.reportSettings);
                return;
            }

            var toUpdate = Reports.FirstOrDefault(d => d.Id == obj.reportSettings.Id);
            if (toUpdate is { })
            {
                int index = Reports.IndexOf(toUpdate);
                // For the last item, removing it makes Count equal to index, so Add puts the new
                // item back in the same slot. For example, with 3 items and index 2, Remove leaves
                // 2 items and Add places the new one at index 2.
                if (index == Reports.Count - 1)
                {
                    Reports.Remove(toUpdate);
                    Reports.Add(obj.reportSettings);
                }
                else
                {
                    // For an earlier position, Insert at the old index keeps the order. For
                    // example, with 3 items and index 1, Remove leaves 2 items and Insert(1)
                    // restores the position.
                    Reports.Remove(toUpdate);
                    Reports.Insert(index, obj.reportSettings);
                }
            }
            else
            {
                Reports.Add(obj.reportSettings);
            }
        }

        /// <summary>
        /// Unsubscribes the handler added in the constructor. Without this, the event aggregator
        /// would keep calling it after the page is gone.
        /// </summary>
        public void Destroy()
        {
            _eventAggregator.GetEvent<ReportSettingsUpdated>().Unsubscribe(OnReportSettingsUpdated);
        }
    }
}
