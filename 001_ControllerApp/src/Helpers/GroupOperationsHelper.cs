/*
 * Carries out confirmed bulk actions on the key users of a group. The user first confirms through
 * a dialog. The work then runs on a background thread and ends in a single database commit, and a
 * success toast is shown afterwards.
 */
using Prism.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using ControllerApp.Models;
using ControllerApp.Entities;
using ControllerApp.Interfaces;
using ControllerApp.Resources;
using ControllerApp.Extensions;
using ControllerApp.Interfaces.SqLite;
using Acr.UserDialogs;

namespace ControllerApp.Helpers
{
    public static class GroupOperationsHelper
    {
        /// <summary>
        /// Returns false when the user cancels and true after deletion. The keys of each user are
        /// deleted through the key service before the user rows are removed.
        /// </summary>
        public static async Task<bool> Delete(List<KeyUserVm> users, IPageDialogService pageDialogService,
            IViKeyService viKeyService, IDataContext dataContext, IUserDialogs userDialogs)
        {
            var isOk = await pageDialogService.DisplayAlertAsync(null, AppResource.DeleteAllKeyUsersInGroup + "?",
                AppResource.Ok, AppResource.Cancel);

            if (!isOk)
            {
                return false;
            }

            await Task.Run(async () =>
            {
                foreach (var user in users)
                {
                    await viKeyService.DeleteKeys(user.Keys);
                }

                // All user entities are removed in one call and saved with one commit after the
                // key deletions have finished.
                dataContext.KeyUsers.RemoveRange(users.Select(d => d.DbEntity));
                await dataContext.CommitAsync();
            });


            // This runs back on the awaiting context. If the background work throws, the exception
            // propagates and no toast is shown.
            userDialogs.ShowSuccessToast(AppResource.Success);
            return true;
        }

        public static Task Block(List<KeyUserVm> users, IPageDialogService pageDialogService,
            IDataContext dataContext, IUserDialogs userDialogs)
        {
            return BlockUnblockAll(users, false, pageDialogService, dataContext, userDialogs);
        }

        public static Task Unblock(List<KeyUserVm> users, IPageDialogService pageDialogService,
            IDataContext dataContext, IUserDialogs userDialogs)
        {
            return BlockUnblockAll(users, true, pageDialogService, dataContext, userDialogs);
        }

        /// <summary>
        /// isActive = false blocks the users and true unblocks them. The confirmation text is
        /// picked to match.
        /// </summary>
        private static async Task BlockUnblockAll(List<KeyUserVm> users, bool isActive,
            IPageDialogService pageDialogService, IDataContext dataContext, IUserDialogs userDialogs)
        {
            var isOk = await pageDialogService.DisplayAlertAsync(null,
                isActive ? AppResource.UnblockAllUsersInGroup : AppResource.BlockAllUsersInGroup,
                AppResource.Ok,
                AppResource.Cancel);

            if (!isOk)
            {
                return;
            }

            await Task.Run(async () =>
            {
                foreach (var kVm in users)
                {
                    // The view model and its database entity are kept in step. Every user is also
                    // flagged as last saved offline.
                    kVm.IsActive = kVm.DbEntity.IsActive = isActive;
                    kVm.LastSavedOffline = kVm.DbEntity.LastSavedOffline = true;
                }

                dataContext.KeyUsers.UpdateRange(users.Select(d => d.DbEntity));
                await dataContext.CommitAsync();
            });

            userDialogs.ShowSuccessToast(AppResource.Success);
        }
    }
}
