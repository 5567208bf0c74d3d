using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using Xamarin.Forms.Internals;

namespace ControllerApp.Interfaces
{
    /// <summary>
    /// Carries the database's key users, schedules and reports to and from the controllers, and
    /// ViKeys to the cloud.
    /// </summary>
    public interface IControllerSyncService
    {
        /// <summary>
        /// Raised as each item is uploaded during a sync.
        /// </summary>
        event EventHandler<EventArg<(int CurrentItemIndex, int TotalItemsToUpload)>> ItemUploaded;

        Task SyncViKeysInCloud();
        Task SyncAllSchedulers();
        Task DeleteUser(KeyUserVm user);
        Task DeleteUser(IDataContext context, KeyUserVm user);
        Task SyncAllKeyUsers(IList<KeyUserVm> items);
        Task RunReport(ReportSettingsVm model);
    }
}
