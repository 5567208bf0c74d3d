/*
 * Shows the results of one report and can export them. InitializeAsync takes the ReportSettingsVm
 * passed by the reports list, sets the title, maps the settings back to an entity, and asks
 * IReportsService for matching reports, which become Items. Selecting an item opens its detail
 * page. Share asks for CSV or XLSX, builds export rows from Items with the mapper, writes a
 * temporary file and hands it to the platform share service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Models;
using ControllerApp.Models.ExternalExports;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Reports
{
    public class ReportsResultPageViewModel : EvvirenViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IReportsService _reportsService;
        private readonly IMapper _mapper;
        private readonly ICustomShareFile _shareFile;
        private readonly IPageDialogService _pageDialogService;
        private readonly IKeyUserService _keyUserService;

        public ReportsResultPageViewModel(INavigationService navigationService,
            IReportsService reportsService,
            IMapper mapper, 
            ICustomShareFile shareFile,
            IPageDialogService pageDialogService,
            IKeyUserService keyUserService,
            IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
            _reportsService = reportsService;
            _mapper = mapper;
            _shareFile = shareFile;
            _pageDialogService = pageDialogService;
            _keyUserService = keyUserService;
        }

        /// <summary>
        /// Kept from InitializeAsync. It supplies the title and the query input for the service.
        /// </summary>
        private ReportSettingsVm _reportSettings;

        private string _reportTitle;
        public string ReportTitle
        {
            get => _reportTitle;
            set => SetProperty(ref _reportTitle, value);
        }
        
        private ObservableCollection<ReportVm> _items;
        public virtual ObservableCollection<ReportVm> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        private DelegateCommand<ReportVm> _selectCommand;
        public DelegateCommand<ReportVm> SelectCommand =>
            _selectCommand ?? (_selectCommand = new DelegateCommand<ReportVm>(OnSelect, (arg) => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Passes the chosen ReportVm to KeyUserInfoPage. A null argument does nothing apart from
        /// showing and hiding the loader.
        /// </summary>
        private async void OnSelect(ReportVm arg)
        {
            try
            {
                ShowLoader();
                if (arg is { } report)
                {
                    await _navigationService.NavigateAsync(
                        nameof(Views.Reports.KeyUserInfoPage),
                        new NavigationParameters { { nameof(ReportVm), report } });
                }
            }
            finally
            {
                HideLoader();
            }
        }

        private DelegateCommand _shareCommand;
        public DelegateCommand ShareCommand =>
            _shareCommand ?? (_shareCommand = new DelegateCommand(OnShare, () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        private async void OnShare()
        {
            try
            {
                LogMethodStarted();

                // Cancel and a dismissed sheet both return a value matching neither option, so no
                // file is produced.
                string selected = await _pageDialogService.DisplayActionSheetAsync(
                    AppResource.SelectFileFormatToShare,
                    AppResource.Cancel,
                    null,
                    new[]
                    {
                        "CSV",
                        "XLSX"
                    });

                if (!string.IsNullOrEmpty(selected))
                {
                    if (selected == "CSV")
                    {
                        // The current Items are mapped to ReportExportModel rows before CSV text
                        // is generated. If Items was never set, ToList throws and the catch below
                        // logs it.
                        string csv = _mapper.Map<List<ReportExportModel>>(Items.ToList())
                            .GetCsv<ReportExportModel>();
                        
                        // An empty CSV string skips both writing the file and sharing it.
                        if (!string.IsNullOrEmpty(csv))
                        {
                            // The text is written to a fixed temporary path, so each CSV export
                            // overwrites the previous one before sharing.
                            await File.WriteAllTextAsync(Constants.Constants.TempCsvFilePath, csv);
                            _shareFile.ShareLocalFile(Constants.Constants.TempCsvFilePath,
                                AppResource.Reports,
                                string.Empty);
                        }
                    }
                    else if (selected == "XLSX")
                    {
                        // GenerateXls is given the temporary path and returns the path of the file
                        // it made. That returned path is the one shared.
                        string file = _mapper.Map<List<ReportExportModel>>(Items.ToList())
                            .GenerateXls<ReportExportModel>(Constants.Constants.TempXlsFilePath);

                        _shareFile.ShareLocalFile(file, AppResource.Reports, string.Empty);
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

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                // Skips a second load while one is already running.
                if (IsBusy)
                    return;

                IsBusy = true;

                // Loading happens only if the parameter exists and is not null. Otherwise Items
                // and ReportTitle keep their current values.
                if (parameters.TryGetValue<ReportSettingsVm>(
                        nameof(ReportSettingsVm),
                        out _reportSettings) && _reportSettings != null)
                {
                    // The title is set before the fetch, so it is visible while the reports load.
                    ReportTitle = _reportSettings.Name;
                    // The service takes an entity, so the view model is mapped back to
                    // ReportSettings. The returned Report rows are then mapped to ReportVm for
                    // display.
                    List<Report> items = await _reportsService.GetReportsBySettings(_mapper.Map<ReportSettings>(_reportSettings));
                    // A null result leaves Items unchanged instead of clearing it.
                    if (items is { })
                    {
                        Items = new ObservableCollection<ReportVm>(_mapper.Map<List<ReportVm>>(items));
                    }
                }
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
    }
}
