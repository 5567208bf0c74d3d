/*
 * Pushes local access-control data to door controllers over TCP and to a cloud web API, and pulls
 * controller event logs back as stored reports. Most entry points open their own database context
 * from the factory, ping the controllers, drop any that report Offline, then start one TCP task
 * per controller and await them together with Task.WhenAll. SyncAllKeyUsers runs SyncSchedules
 * first and writes users only if that succeeds. Upload progress is relayed by subscribing to the
 * TCP service's ItemUploaded event only while tasks run, with counts kept in two static fields
 * that every instance shares. Controller failures are shown as toasts on the main thread instead
 * of being rethrown.
 */
using System;
using System.Collections.Generic;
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
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerSubModule.Device;
using ControllerSubModule.Logger;
using ControllerSubModule.Models;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Prism.Services;
using Serilog;
using XamBasePacket.Bases;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using ErrorResource = ControllerSubModule.Resources.ErrorResource;

namespace ControllerApp.Services.Controller
{
    /// <summary>
    /// Each public method is independent; callers do not need to call them in any order, but
    /// SyncAllKeyUsers relies on SyncSchedules internally.
    /// </summary>
    public class ControllerSyncService : IControllerSyncService
    {
        private readonly IMapper _mapper;
        private readonly IControlPointService _controlPointService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IControllerTcpService _controllerTcpService;
        private readonly IKeyBindControlPointService _bindControlPointService;
        private readonly ITimeScheduleService _timeScheduleService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IKeyUserService _keyUserService;
        private readonly IReportsService _reportsService;
        private readonly IUserKeyService _userKeyService;
        private readonly IWebApiService _webApiService;
        private readonly ILogger _logger;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Static, so the progress count is shared by all instances and is reset to 0 at the start
        /// of each schedule or user upload.
        /// </summary>
        private static int _currentItemUploadedIndex;
        private static int _totalItemsToUpload;

        /// <summary>
        /// Raised once per item the TCP service reports as uploaded, carrying the running index and
        /// the expected total.
        /// </summary>
        public event System.EventHandler<EventArg<(int CurrentItemIndex, int TotalItemsToUpload)>> ItemUploaded;

        public ControllerSyncService(
            IMapper mapper
            , IControlPointService controlPointService
            , IPageDialogService pageDialogService
            , IControllerTcpService controllerTcpService
            , IKeyBindControlPointService bindControlPointService
            , ITimeScheduleService timeScheduleService
            , IAppSettingsService appSettingsService
            , IKeyUserService keyUserService
            , IReportsService reportsService
            , IUserKeyService userKeyService
            , IWebApiService webApiService
            , ILogger logger
            , IUserDialogs userDialogs
            , IEvvirenDbContextFactory contextFactory)
        {
            _mapper = mapper;
            _controlPointService = controlPointService;
            _pageDialogService = pageDialogService;
            _controllerTcpService = controllerTcpService;
            _bindControlPointService = bindControlPointService;
            _timeScheduleService = timeScheduleService;
            _appSettingsService = appSettingsService;
            _keyUserService = keyUserService;
            _reportsService = reportsService;
            _userKeyService = userKeyService;
            _webApiService = webApiService;
            _logger = logger;
            _userDialogs = userDialogs;
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Sends each virtual key's controller list and schedules to the cloud API, but only when
        /// the app runs in cloud mode.
        /// </summary>
        public async Task SyncViKeysInCloud()
        {
            if (!_appSettingsService.IsCloud)
            {
                return;
            }

            await using var context = _contextFactory.CreateEvvirenDbContext();

            var keys = (await _userKeyService.GetViKeys(context))?.ToList();
            // Returns quietly when the key query gives null or an empty list.
            if (keys is not { Count: > 0 })
            {
                return;
            }

            var vikeysDict = new Dictionary<uint, ControlPointDto[]>();

            // The id sequence is used inside the query, so the users are loaded in a single round
            // trip rather than one per key.
            var ids = keys.Select(x => x.KeyUserId);
            var users = await context.KeyUsers.Where(x => ids.Contains(x.Id)).ToListAsync();

            foreach (UserKey key in keys)
            {
                var usr = users.Find(x => x.Id == key.KeyUserId);
                // Keys whose user is missing or has no access rights are skipped.
                if (usr?.KeyUserAccessRightsId is null)
                {
                    continue;
                }

                var controlPoints = await _controlPointService.GetAllWithSchedules(context, usr.KeyUserAccessRightsId!.Value);
                // Keeps only control points with a nonzero serial number whose access schedule has
                // a loaded schedule list.
                var validControllers = controlPoints.Where(x => x is { SerialNumber: not 0, KeyAccessSchedule.Schedules: not null }).ToList();

                if (!validControllers.Any())
                {
                    continue;
                }

                // One DTO per valid controller; ValidDue comes from the user's end date and each
                // schedule day keeps its two time periods. A raw key must appear only once, since
                // Dictionary.Add throws on a repeated key and this runs outside the try block.
                vikeysDict.Add(key.RawKey, validControllers.Select(x => new ControlPointDto
                {
                    Name = x.Name,
                    MasterSerialNumber = x.MasterSerialNumber,
                    Location = x.Location?.Name,
                    DateOfIssued = key.DateIssued,
                    IsProtocol485 = x.Protocol485,
                    Serial = x.SerialNumber,
                    ValidDue = usr.DateEnd,
                    Schedules = x.KeyAccessSchedule.Schedules.Select(d => new ScheduleDto
                    {
                        Day = d.WeekDay,
                        FirstPeriodFrom = d.StartTime1,
                        SecondPeriodFrom = d.StartTime2,
                        FirstPeriodTo = d.EndTime1,
                        SecondPeriodTo = d.EndTime2
                    }).ToList()
                }).ToArray());
            }

            if (!vikeysDict.Any())
            {
                return;
            }

            // One update request per key, all started before any is awaited, so they run
            // concurrently.
            var taskList = new List<Task<IResponse<WebApiData>>>();
            foreach ((uint rawKey, ControlPointDto[] scheduleList) in vikeysDict)
            {
                taskList.Add(_webApiService.UpdateRemoteViKey(rawKey, scheduleList));
            }

            try
            {
                var result = (await Task.WhenAll(taskList)).ToList();
                // A result counts as failed when the transport call failed or the API returned a
                // false status.
                if (!result.TrueForAll(x => x.IsSuccess) ||
                    !result.TrueForAll(x => x.Content.Status))
                {
                    // Each failed result gives its transport error message; without one it gives
                    // the API error name followed by its integer value, such as "Name (5)", and
                    // all codes are joined with commas.
                    var errorCodes = string.Join(',', result
                        .Where(d => !d.IsSuccess || !d.Content.Status)
                        .Select(d => string.IsNullOrEmpty(d.ErrorMessage) ? $"{d.Content?.Error} ({(int?)d.Content?.Error})" : d.ErrorMessage));

                    // The alert is queued on the UI thread and not awaited, so this method returns
                    // before the user dismisses it.
                    MainThread.BeginInvokeOnMainThread(() => _pageDialogService.DisplayAlertAsync(
                        AppResource.Waring,
                        string.IsNullOrEmpty(errorCodes) ? ErrorResource.CloudUploadFailed : ErrorResource.CloudUploadFailed + $"\n\nError codes: {errorCodes}",
                        AppResource.Ok));
                }
            }
            catch (Exception ex)
            {
                // Any exception from a request, including a network failure, is logged and shown
                // as an "unavailable" toast.
                _logger.LogError(ex, nameof(SyncViKeysInCloud), nameof(ControllerSyncService));
                MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowErrorToast(ErrorResource.CloudUnavailable));
            }
        }

        /// <summary>
        /// CheckControllers has already shown a toast when it returns null, so this just stops.
        /// </summary>
        public async Task SyncAllSchedulers()
        {
            var allControllers = await CheckControllers();
            if (allControllers is null)
            {
                return;
            }

            await using var context = _contextFactory.CreateEvvirenDbContext();
            await SyncSchedules(context, allControllers);
        }

        public async Task DeleteUser(KeyUserVm user)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            await DeleteUser(context, user);
        }

        /// <summary>
        /// Uses the caller's context. With access rights set, only control points tied to those
        /// rights that have an IP address are targeted; without them, every control point is.
        /// </summary>
        public async Task DeleteUser(IDataContext context, KeyUserVm user)
        {
            List<ControlPointVm> controlPoints;

            if (user.KeyUserAccessRightsId is not null)
            {
                var points = await _controlPointService.GetFullByKeyUserAccessId(context, user.KeyUserAccessRightsId.Value);
                controlPoints = _mapper.Map<List<ControlPointVm>>(points.Where(x => !string.IsNullOrEmpty(x.IpAddress)));
            }
            else
            {
                var points = await _controlPointService.GetFullList(context);
                controlPoints = _mapper.Map<List<ControlPointVm>>(points);
            }

            // Pinging sets each point's ConnectionState, which the next two steps use to leave out
            // offline controllers.
            await controlPoints.PingControllers(_controllerTcpService, _appSettingsService, _pageDialogService);

            var notAvailableControllers = controlPoints?.Where(x => x.ConnectionState == ConnectionState.Offline).ToArray();

            controlPoints = controlPoints?.Except(notAvailableControllers).ToList();

            if (controlPoints is not { Count: > 0 })
            {
                return;
            }

            // Each delete packet carries the user's RemoteId, so a user never assigned a remote id
            // sends 0.
            var taskList = new List<Task>(controlPoints.Count);
            taskList.AddRange(from controlPoint in controlPoints
                let data = controlPoint.GetPacketFromControlPoint(user.RemoteId, _appSettingsService)
                select _controllerTcpService.DeleteUser(data));

            try
            {
                await Task.WhenAll(taskList);
            }
            catch (Exception e) when (e is ControllerException ex)
            {
                MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowErrorToast(ex?.Message ?? ErrorResource.ControllerConnectionFailed));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(DeleteUser), nameof(ControllerSyncService));
            }
        }

        /// <summary>
        /// Writes the full user list to every online controller after refreshing schedules there,
        /// then saves changed user rows.
        /// </summary>
        public async Task SyncAllKeyUsers(IList<KeyUserVm> items)
        {
            var allControllers = await CheckControllers();
            if (allControllers is null)
            {
                return;
            }

            await using var context = _contextFactory.CreateEvvirenDbContext();

            //Notify operator if no schedules found in all controllers
            if (!await SyncSchedules(context, allControllers, false))
            {
                // Stops when no controller got schedules or a schedule write failed; SyncSchedules
                // has already shown the error, and its success toast is suppressed by passing
                // false.
                return;
            }

            var taskList = new List<Task>();
            // The outer loop visits every user once per controller, so this list makes sure each
            // user entity is mapped and marked for update only once.
            var usersToUpdate = new List<KeyUser>();

            // Every remote id already in the database; ids assigned below are added so a later
            // user cannot receive the same one.
            var remoteIds = await context.KeyUsers.Select(d => d.RemoteId).ToListAsync();

            foreach (var controller in allControllers)
            {
                var userList = new List<ControllerUser>();

                // Last free id found for this controller, passed back to GetFreeId as its starting
                // value; it begins as null, which sends 1.
                int? freeId = null;

                foreach (var userVm in items)
                {
                    //Manage LastSavedOffline field
                    if (!userVm.Keys.Any())
                    {
                        // A user with no keys is flagged as saved offline, still saved to the
                        // database, and not sent to any controller.
                        userVm.LastSavedOffline = true;

                        if (usersToUpdate.All(d => d.Id != userVm.Id))
                        {
                            usersToUpdate.Add(_mapper.Map(userVm, userVm.DbEntity));
                            userVm.DbEntity.ClearNavigationProperties();
                            context.KeyUsers.Update(userVm.DbEntity);
                        }

                        continue;
                    }

                    userVm.LastSavedOffline = false;

                    if (usersToUpdate.All(d => d.Id != userVm.Id))
                    {
                        usersToUpdate.Add(_mapper.Map(userVm, userVm.DbEntity));
                        userVm.DbEntity.ClearNavigationProperties();

                        if (context.Entry(userVm.DbEntity).State != EntityState.Modified)
                        {
                            context.KeyUsers.Update(userVm.DbEntity);
                        }

                        context.KeyUsers.Update(userVm.DbEntity);
                    }

                    if (userVm.RemoteId == 0)
                    {
                        // A null result ends the whole method before any user write or commit,
                        // although the schedules are already written by then.
                        var remoteId = freeId = TcpHelper.GetFreeId(remoteIds.ToArray(), 10000, freeId ?? 1);

                        if (remoteId is null)
                        {
                            MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowErrorToast(ErrorResource.KeyUserMaxCountRiched));
                            return;
                        }

                        // The entity was mapped above, before the id existed, so it gets the id too.
                        userVm.RemoteId = userVm.DbEntity.RemoteId = (int)remoteId!;
                        // Adding the id here keeps it out of later GetFreeId calls in this run.
                        remoteIds.Add((int)remoteId);
                    }

                    //Sending only users that have bindings (and ScheduleId) to Tcp Service
                    if (userVm.KeyUserAccessRightsId is null || !controller.KeyAccessBindings.Any(x => x.KeyUserAccessRightsId == userVm.KeyUserAccessRightsId))
                    {
                        continue;
                    }

                    // ScheduleId is the internal id of this controller's binding for the user's
                    // access rights; a key slot the user lacks is sent as null.
                    userList.Add(new ControllerUser
                    {
                        ParticipateInAntiPassBack = userVm.Antipassback,
                        CardExpirationDate = userVm.DateEnd is null ? null : new DateTimeOffset(userVm.DateEnd.GetValueOrDefault()),
                        Id = userVm.RemoteId,
                        IsActive = userVm.IsActive,
                        ScheduleId = controller.KeyAccessBindings.FirstOrDefault(x => x.KeyUserAccessRightsId == userVm.KeyUserAccessRightsId)?.ControlPointInternalId ?? 0,
                        Key1 = userVm.Keys.FirstOrDefault(d => d.Number == KeyNumber.Key1)?.Key,
                        Key2 = userVm.Keys.FirstOrDefault(d => d.Number == KeyNumber.Key2)?.Key,
                        Key3 = userVm.Keys.FirstOrDefault(d => d.Number == KeyNumber.Key3)?.Key
                    });
                }

                if (userList.Any())
                {
                    taskList.Add(_controllerTcpService.WriteAllUsers(controller.GetPacketFromControlPoint(userList, _appSettingsService)));
                }
                else
                {
                    // A controller that matches no user is told to delete all users, so its list
                    // mirrors the local data.
                    taskList.Add(_controllerTcpService.DeleteAllUsers(controller.GetPacketFromControlPoint(_appSettingsService)));
                }
            }

            if (!taskList.Any())
            {
                return;
            }

            try
            {
                _currentItemUploadedIndex = 0;
                // Expected progress total is controllers times users with keys, e.g. 3 controllers
                // and 4 such users give 12, even when some users are not bound to a given
                // controller.
                _totalItemsToUpload = taskList.Count * items.Count(d => !d.LastSavedOffline);
                // Subscribed only for the duration of the upload and removed in finally, so
                // handlers do not pile up across calls.
                _controllerTcpService.ItemUploaded += ControllerTcpServiceOnItemUploaded;
                await Task.WhenAll(taskList);

                if (usersToUpdate.Any())
                {
                    // The commit happens only after every controller write succeeds; after a
                    // ControllerException nothing is saved, including newly assigned remote ids.
                    await context.CommitAsync();
                }

                MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowSuccessToast(AppResource.SynchronizationCompleted));
            }
            catch (Exception e) when (e is ControllerException ex)
            {
                MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowErrorToast(!string.IsNullOrEmpty(ex.Message)
                    ? ex.Message
                    : ErrorResource.ControllerConnectionFailed));
            }
            finally
            {
                _controllerTcpService.ItemUploaded -= ControllerTcpServiceOnItemUploaded;
            }
        }

        /// <summary>
        /// Pre-increments the shared counter, so the third upload event raises (3, total).
        /// </summary>
        private void ControllerTcpServiceOnItemUploaded(object sender, System.EventArgs e)
        {
            ItemUploaded?.Invoke(sender, new EventArg<(int CurrentItemIndex, int TotalItemsToUpload)>((++_currentItemUploadedIndex, _totalItemsToUpload)));
        }

        /// <summary>
        /// Reads new event logs from one control point, when a view model or id is given, or from
        /// all of them, and saves them as reports.
        /// </summary>
        public async Task RunReport(ReportSettingsVm model)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            var controlPoints = new List<ControlPointVm>();

            if (model.ControlPoint is not null || model.ControlPointId is not null)
            {
                // A supplied view model takes precedence. Otherwise the control point is loaded by
                // id, and a missing row is skipped.
                var controlPoint = model.ControlPoint ?? _mapper.Map<ControlPointVm>(await context.ControlPoints.FindAsync(model.ControlPointId));
                if (controlPoint is not null)
                {
                    controlPoints.Add(controlPoint);
                }
            }
            else
            {
                var points = await _controlPointService.GetFullList(context);

                if (points is { Count: > 0 })
                {
                    controlPoints.AddRange(_mapper.Map<List<ControlPointVm>>(points));
                }
            }

            if (!controlPoints.Any())
            {
                return;
            }

            await controlPoints.PingControllers(_controllerTcpService, _appSettingsService, _pageDialogService);

            // Offline controllers are filtered out here so they are not asked for logs.
            var reports = await GetReportsFromControllers(context, controlPoints.Where(d => d.ConnectionState != ConnectionState.Offline).ToList());

            if (reports is { Length: > 0 })
            {
                await _reportsService.SaveReports(context, reports.ToList());
            }
        }

        /// <summary>
        /// For each online point, looks up the newest stored report date and starts a device read
        /// from that date. The date lookups run one after another on the shared context while the
        /// device reads run concurrently. After a ControllerException, reports from reads that
        /// finished successfully are kept and a toast is shown; other exceptions propagate.
        /// </summary>
        private async Task<Report[]> GetReportsFromControllers(IDataContext context, IEnumerable<ControlPointVm> items)
        {
            var taskList = new List<Task<Report[]>>();
            Report[] reports = null;

            try
            {
                foreach (var item in items)
                {
                    if (item.ConnectionState == ConnectionState.Offline)
                    {
                        continue;
                    }

                    var latestReportDate = await _reportsService.GetLatestReportDateForController(context, item.Id);

                    taskList.Add(ReadReportsFromDevice(item, latestReportDate));
                }

                // Task.Run only moves the wait onto a pool thread; the result is all controllers'
                // reports flattened into one array.
                reports = (await Task.Run(() => Task.WhenAll(taskList))).SelectMany(x => x).ToArray();
            }
            catch (ControllerException)
            {
                reports = taskList.Where(d => d.IsCompletedSuccessfully).SelectMany(c => c.Result).ToArray();
                _userDialogs.ShowErrorToast(ErrorResource.ConnectionToOneOfTheControllersFailed);
            }

            return reports;
        }

        /// <summary>
        /// Asks the device for events after dateFrom (null passes no start date), maps them to
        /// reports and stamps each with the control point id so they are stored against it.
        /// </summary>
        private async Task<Report[]> ReadReportsFromDevice(ControlPointVm item, DateTimeOffset? dateFrom)
        {
            var data = item.GetPacketFromControlPoint(
                new ControllerEventRequest { DateFrom = dateFrom },
                _appSettingsService);

            var logs = await _controllerTcpService.GetLogs(data);
            var reports = _mapper.Map<Report[]>(logs);

            foreach (var report in reports)
            {
                report.ControllerId = item.Id;
            }

            return reports;
        }

        /// <summary>
        /// Loads all control points, pings them and returns only those not Offline, or null after a
        /// "no controllers" toast when none remain.
        /// </summary>
        private async Task<List<ControlPointVm>> CheckControllers()
        {
            var allControllers = _mapper.Map<List<ControlPointVm>>(await _controlPointService.GetFullList(true));

            await allControllers.PingControllers(_controllerTcpService, _appSettingsService, _pageDialogService);

            allControllers = allControllers?.Where(x => x.ConnectionState != ConnectionState.Offline).ToList();

            if (allControllers is { Count: > 0 })
            {
                return allControllers;
            }

            MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowErrorToast(AppResource.NoControllersAvailable));

            return null;
        }

        /// <summary>
        /// Writes time schedules to each controller and returns true only when all writes complete.
        /// </summary>
        private async Task<bool> SyncSchedules(IDataContext context, IList<ControlPointVm> allControllers, bool successPopup = true)
        {
            var bindsList = await context.Bindings.ToListAsync();

            var taskList = new List<Task>();
            int totalUploadCount = 0;

            foreach (var controller in allControllers)
            {
                var packList = new List<TimeSchedulePackage>();

                foreach (var bindControlPoint in bindsList
                    .Where(bindControlPoint => !controller.KeyAccessBindings.All(d => d.Id != bindControlPoint.Id)))
                {
                    // Bindings whose access-rights user no longer exists are skipped.
                    if (!await _keyUserService.IsUserExist(context, bindControlPoint.KeyUserAccessRightsId))
                    {
                        continue;
                    }

                    var schedules =
                        await _timeScheduleService.GetTimesByKeyAccessSchedule(context, bindControlPoint.KeyAccessScheduleId);

                    packList.Add(new TimeSchedulePackage
                    {
                        TimeSchedules = schedules,
                        ControlPointInternalId = bindControlPoint.ControlPointInternalId
                    });
                }

                // A controller with no usable bindings has all its schedules deleted; the progress
                // total counts only packages written, e.g. 2 and 3 packages on two controllers
                // give 5.
                if (packList.Any())
                {
                    taskList.Add(_controllerTcpService.WriteAllTimeSchedule(controller.GetPacketFromControlPoint(packList, _appSettingsService)));
                    totalUploadCount += packList.Count;
                }
                else
                {
                    taskList.Add(_controllerTcpService.DeleteAllSchedules(controller.GetPacketFromControlPoint(_appSettingsService)));
                }
            }

            // One task is added per controller, so this branch is reached only when the controller
            // list is empty.
            if (!taskList.Any())
            {
                MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowErrorToast(AppResource.NoSchedules));
                return false;
            }

            try
            {
                _currentItemUploadedIndex = 0;
                _totalItemsToUpload = totalUploadCount;
                _controllerTcpService.ItemUploaded += ControllerTcpServiceOnItemUploaded;

                await Task.WhenAll(taskList);

                if (successPopup)
                {
                    MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowSuccessToast(AppResource.SynchronizationCompleted));
                }

                return true;
            }
            catch (Exception e) when (e is ControllerException ex)
            {
                // A ControllerException becomes an error toast and the method falls through to
                // return false.
                MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowErrorToast(ex.Message ?? ErrorResource.ControllerConnectionFailed));
            }
            finally
            {
                _controllerTcpService.ItemUploaded -= ControllerTcpServiceOnItemUploaded;
            }

            return false;
        }
    }
}
