/*
 * Imports key users from XLSX or CSV files, exports stored key users, and builds an example import
 * workbook, on top of the backup settings page view model. An import asks for storage permissions,
 * picks a file and parses it on a background task, keeping only rows with a name and an access
 * right. ParseAndSaveKeyUsers then matches each row to a stored user by name and surname and
 * copies the fields and up to three keys onto it. A name or card clash pauses the loop on a popup:
 * HandleImportConflict stores a TaskCompletionSource and navigates, and OnNavigatedTo completes it
 * with the choice sent back. New users pass a limit check before everything is committed in a
 * single call.
 */
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models.ExternalExports;
using ControllerApp.Resources;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TinyCsvParser;
using Xamarin.Essentials;
using XamBasePacket.Helpers;

namespace ControllerApp.ViewModels.Settings
{
    /// <summary>
    /// Each command is disabled while IsBusy is true, so a running import blocks starting another
    /// operation from the same page.
    /// </summary>
    public class DatabaseMaintainPageViewModel : BackupSettingsPageViewModel
    {
        /// <summary>
        /// Answers whether a card's key bytes are already assigned, which decides between attaching
        /// a parsed key directly and raising a key conflict.
        /// </summary>
        private readonly IKeyUserService _keyUserService;
        private DelegateCommand _importUserCommand;
        private DelegateCommand _exportUsersCommand;
        private DelegateCommand _downloadTemplateCommand;

        /// <summary>
        /// Links HandleImportConflict to OnNavigatedTo. It is replaced for every conflict, so only
        /// the latest pending popup can receive a result.
        /// </summary>
        private TaskCompletionSource<ImportConflictResult> _importConflictTaskCompletionSource;

        public DatabaseMaintainPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            ICustomShareFile share,
            IEventAggregator eventAggregator,
            IReportsService reportsService,
            IUserKeyService keyService,
            IWebApiService webApiService,
            IAppSettingsService appSettingsService,
            IBackupService backupService,
            IApp app,
            IEvvirenSqLiteProvider sqLiteProvider,
            IUserDialogs userDialogs,
            IEvvirenDbContextFactory contextFactory,
            IKeyUserService keyUserService,
            IMapper mapper
        )
            : base(
                navigationService,
                dialogService,
                share,
                eventAggregator,
                reportsService,
                keyService,
                webApiService,
                appSettingsService,
                backupService,
                app,
                sqLiteProvider,
                userDialogs,
                contextFactory,
                mapper
            )
        {
            _keyUserService = keyUserService;
        }

        #region Commands

        /// <summary>
        /// Created on first access. ObservesProperty re-evaluates the !IsBusy check whenever IsBusy
        /// changes.
        /// </summary>
        public DelegateCommand ImportUsersCommand
        {
            get
            {
                return _importUserCommand ??= new DelegateCommand(OnImportUsers, () => !IsBusy).ObservesProperty(
                    () => IsBusy
                );
            }
        }

        /// <summary>
        /// Runs as async void from the command, so every failure must be caught here. Unsupported
        /// files, cancelled picks and empty results end early, and the finally block always
        /// restores IsBusy, the screen timeout and the loader.
        /// </summary>
        private async void OnImportUsers()
        {
            try
            {
                // IsBusy stays true through the permission prompts and the file picker, so the
                // buttons can't be pressed twice while a dialog is open.
                IsBusy = true;
                var isPermissionsDenied = !await PermissionsHelper.PermissionsRequest<Permissions.StorageRead>(
                    new PermissionsHelper.PermissionParameters { PageDialogService = PageDialogService }
                );
                // Write permission is only requested once read permission has been granted. A
                // denial at either step ends the import silently.
                if (!isPermissionsDenied)
                {
                    isPermissionsDenied = !await PermissionsHelper.PermissionsRequest<Permissions.StorageWrite>(
                        new PermissionsHelper.PermissionParameters { PageDialogService = PageDialogService }
                    );
                }

                if (isPermissionsDenied)
                {
                    return;
                }

                IList<KeyUserExportModel> users = null;
                // A null result means the picker was dismissed, and the method returns with
                // nothing changed.
                var fileData = await FilePicker.PickAsync();
                if (fileData is null)
                {
                    return;
                }

                // Once the extension is accepted, the busy flag is swapped for the loader overlay,
                // and the screen is kept on for a long parse. The extension check ignores case, so
                // "Users.XLSX" is accepted.
                if (
                    fileData.FileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase)
                    || fileData.FileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)
                )
                {
                    IsBusy = false;
                    DeviceDisplay.KeepScreenOn = true;
                    ShowLoader();
                }
                else
                {
                    _userDialogs.ShowErrorToast(AppResource.FileNotSupported);
                    return;
                }

                // The parser gets a file path when FullPath is usable. Otherwise, for an empty
                // path or one beginning with "content", it reads from a stream opened by the
                // picker result.
                if (fileData.FileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.IsNullOrEmpty(fileData.FullPath)
                        && !fileData.FullPath.StartsWith("content", StringComparison.OrdinalIgnoreCase))
                    {
                        users = await Task.Run(() =>
                        {
                            var parsedUsers = fileData.FullPath.ParseXls<KeyUserExportModel>();
                            // Rows without a Name or AccessRightsName are dropped before saving,
                            // so a blank trailing row in the sheet does not become a user.
                            return parsedUsers?.Where(
                                           d => !string.IsNullOrEmpty(d.Name) && !string.IsNullOrEmpty(d.AccessRightsName)
                                       )
                                       .ToList();
                        });
                    }
                    else
                    {
                        // The stream is opened before the background task and disposed only after
                        // that task finishes, so the parser never reads from a closed stream.
                        var readStream = await fileData.OpenReadAsync();
                        try
                        {
                            users = await Task.Run(() =>
                            {
                                var parsedUsers = readStream.ParseXls<KeyUserExportModel>();
                                return parsedUsers?.Where(
                                           d => !string.IsNullOrEmpty(d.Name) && !string.IsNullOrEmpty(d.AccessRightsName)
                                       )
                                       .ToList();
                            });
                        }
                        finally
                        {
                            if (readStream != null)
                            {
                                await readStream.DisposeAsync();
                            }
                        }
                    }
                }
                else if (fileData.FileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    // The first CSV line is treated as a header and skipped, and fields are
                    // separated by commas. A row that fails mapping is skipped.
                    var options = new CsvParserOptions(true, ',');
                    var csvParser = new CsvParser<KeyUserExportModel>(options, new CsvKeyUserMapping());
                    // Same path-or-stream choice as the XLSX branch. Here the null check also
                    // removes rows whose mapping produced no result.
                    if (!string.IsNullOrEmpty(fileData.FullPath)
                        && !fileData.FullPath.StartsWith("content", StringComparison.OrdinalIgnoreCase))
                    {
                        users = await Task.Run(() =>
                        {
                            var parsedUsers = csvParser.ReadFromFile(fileData.FullPath, System.Text.Encoding.UTF8)
                                                       .Select(x => x.Result);
                            return parsedUsers?.Where(
                                           d => d != null && !string.IsNullOrEmpty(d.Name) && !string.IsNullOrEmpty(d.AccessRightsName)
                                       )
                                       .ToList();
                        });
                    }
                    else
                    {
                        var readStream = await fileData.OpenReadAsync();
                        try
                        {
                            users = await Task.Run(() =>
                            {
                                var parsedUsers = csvParser.ReadFromStream(readStream, System.Text.Encoding.UTF8)
                                                           .Select(x => x.Result);
                                return parsedUsers?.Where(
                                           d => d != null && !string.IsNullOrEmpty(d.Name) && !string.IsNullOrEmpty(d.AccessRightsName)
                                       )
                                       .ToList();
                            });
                        }
                        finally
                        {
                            if (readStream != null)
                            {
                                await readStream.DisposeAsync();
                            }
                        }
                    }
                }

                // Both a parser that returned null and a file whose rows were all filtered out end
                // here with the same message.
                if (users == null || !users.Any())
                {
                    DisplayError(AppResource.NoUsersToImport);
                    return;
                }

                // When a conflict choice is Cancel, or the user limit is reached, an
                // OperationCanceledException is thrown. The empty catch below swallows it, so no
                // success toast is shown and no error dialog either.
                await ParseAndSaveKeyUsers(users);

                _userDialogs.ShowSuccessToast(AppResource.ImportSuccessfullyFinished);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(OnImportUsers));
                DisplayError(ex, null, true);
            }
            finally
            {
                // Runs on every exit path, including the early returns after the picker and the
                // extension check.
                IsBusy = false;
                DeviceDisplay.KeepScreenOn = false;
                HideLoader();
            }
        }

        /// <summary>
        /// Uses the same IsBusy-driven enablement as the import command.
        /// </summary>
        public DelegateCommand ExportUserCommand
        {
            get
            {
                return _exportUsersCommand ??= new DelegateCommand(OnExportUsers, () => !IsBusy).ObservesProperty(
                    () => IsBusy
                );
            }
        }

        /// <summary>
        /// Export errors are only logged and are not shown to the user. The loader is hidden in
        /// finally whichever way the method exits.
        /// </summary>
        private async void OnExportUsers()
        {
            try
            {
                ShowLoader();
                LogMethodStarted(nameof(OnExportUsers));
                // Any result other than "CSV" or "XLSX" that is not empty, such as the button
                // texts, matches no case in the switch below, so nothing is written or shared.
                var action = await PageDialogService.DisplayActionSheetAsync(
                    AppResource.SelectFileFormatToShare,
                    AppResource.Ok,
                    AppResource.Cancel,
                    "CSV",
                    "XLSX"
                );
                if (string.IsNullOrEmpty(action))
                {
                    return;
                }

                // A fresh context is created per export and disposed at the end of the method.
                // AsNoTracking is used because the loaded users are only read and mapped.
                await using var context = ContextFactory.CreateEvvirenDbContext();
                var result = await context.KeyUsers
                                          .Include(d => d.Keys)
                                          .Include(d => d.Department)
                                          .Include(d => d.KeyUserAccessRights)
                                          .AsNoTracking()
                                          .ToListAsync();

                // Removes ViKey keys from each loaded user before mapping, so they never appear in
                // an exported file. A user whose Keys is null keeps null.
                result = result.Select(
                                   d =>
                                   {
                                       d.Keys = d.Keys?
                                                 .Where(c => c.Type != UserKeyType.ViKey)
                                                 .ToList();
                                       return d;
                                   }
                               )
                               .ToList();

                switch (action)
                {
                    case "CSV":
                        // If mapping yields an empty CSV string, the method breaks without writing
                        // or sharing a file.
                        var csvString = Mapper.Map<List<KeyUserExportModel>>(result).GetCsv();
                        if (string.IsNullOrEmpty(csvString))
                        {
                            break;
                        }

                        // The CSV is written to a fixed temporary path, which is then shared. Each
                        // export overwrites the previous file.
                        await File.WriteAllTextAsync(Constants.Constants.TempCsvFilePath, csvString);
                        await Share.RequestAsync(
                            new ShareFileRequest
                            {
                                Title = AppResource.Export,
                                File = new ShareFile(Constants.Constants.TempCsvFilePath)
                            }
                        );
                        break;

                    case "XLSX":
                        // GenerateXls writes the workbook to the temporary path and returns the
                        // path that gets shared.
                        var xlsFilePath = Mapper.Map<List<KeyUserExportModel>>(result).GenerateXls(Constants.Constants.TempXlsFilePath);
                        await Share.RequestAsync(
                            new ShareFileRequest
                            {
                                Title = AppResource.Export,
                                File = new ShareFile(xlsFilePath)
                            }
                        );
                        break;
                }
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnExportUsers));
            }
            finally
            {
                HideLoader();
                LogMethodEnded(nameof(OnExportUsers));
            }
        }

        /// <summary>
        /// Uses the same IsBusy-driven enablement as the other commands.
        /// </summary>
        public DelegateCommand DownloadTemplateCommand
        {
            get
            {
                return _downloadTemplateCommand ??= new DelegateCommand(OnDownloadTemplate, () => !IsBusy)
                    .ObservesProperty(() => IsBusy);
            }
        }

        private async void OnDownloadTemplate()
        {
            try
            {
                ShowLoader();

                // Row one describes each column, and row two is a filled example. Its ExpireDate
                // comes from DateTime.Now.ToString(), which uses the current culture, so
                // DateTime.TryParse during import on the same device can read it back. Keys use
                // the "Type;Number" form that ParseKey expects.
                var filePath = new List<KeyUserExportModel>
                    {
                        new()
                        {
                            ExpireDate = "date of expiration (use 'unlim' without quotes key for unlimited expiration)",
                            DepartmentName = "Name of department in local database",
                            AccessRightsName = "Name of key user access right in local database",
                            Name = "Name of user",
                            Surname = "Surname of user",
                            Blocked = "Is blocked (true/false)",
                            Email = "User email",
                            Phone = "user phone",
                            Key1 = "Key 1 - {Type};{Representation}",
                            Key2 = "Key 2 - {Type};{Representation}",
                            Key3 = "Key 3 - {Type};{Representation}"
                        },
                        new()
                        {
                            ExpireDate = DateTime.Now.ToString(),
                            DepartmentName = "MyDepartment that exist in app",
                            Name = "John",
                            Surname = "Buddy",
                            Blocked = "false",
                            AccessRightsName = "MyAccessRight that exist in app",
                            Email = "email@email.example",
                            Phone = "1234567",
                            Key1 = "Pincode;44455",
                            Key2 = "Rfid;3508450515",
                            Key3 = "Rfid;3520810515"
                        }
                    }
                    .GenerateXls(Constants.Constants.TempXlsFilePath);

                // Opens the generated workbook in an external app rather than sharing it.
                await Launcher.OpenAsync(
                    new OpenFileRequest
                    {
                        Title = "Import file example",
                        File = new ReadOnlyFile(filePath)
                    }
                );
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnDownloadTemplate));
                DisplayError(e, null, true);
            }
            finally
            {
                HideLoader();
            }
        }

        #endregion

        #region Overrides

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The popup returns here with its choice. Completing the stored TaskCompletionSource
            // resumes the awaiting HandleImportConflict. TrySetResult ignores a second result for
            // a source that is already completed.
            if (parameters.TryGetValue("ImportConflictResult", out ImportConflictResult conflictResult))
            {
                _importConflictTaskCompletionSource?.TrySetResult(conflictResult);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// All edits share one context and are saved by a single CommitAsync at the end. A Cancel
        /// choice or a reached limit throws before that call, so the pending changes are discarded
        /// with the context.
        /// </summary>
        private async Task ParseAndSaveKeyUsers(IList<KeyUserExportModel> users)
        {
            var addUsers = new List<KeyUser>();
            await using var context = ContextFactory.CreateEvvirenDbContext();
            foreach (var user in users)
            {
                // The match is by exact Name and Surname against the database. Rows collected in
                // addUsers are not added to the context until after the loop, so two rows with the
                // same name both become new users.
                var keyUser = await context.KeyUsers.FirstOrDefaultAsync(
                    d => d.Name == user.Name && d.Surname == user.Surname
                );

                var saveExistingUser = keyUser != null;
                // New rows start as a blank KeyUser. Its Id stays 0, which is how it is recognised
                // as new further down.
                keyUser ??= new KeyUser();

                if (saveExistingUser)
                {
                    try
                    {
                        // The loader is hidden so the popup is visible. The finally block shows it
                        // again on every outcome, including Skip, whose continue still runs
                        // finally.
                        HideLoader();
                        var conflictResult = await HandleImportConflict(keyUser);
                        switch (conflictResult)
                        {
                            case ImportConflictResult.Cancel:
                                throw new OperationCanceledException();
                            case ImportConflictResult.Skip:
                                // This continue targets the foreach, so Skip leaves the stored
                                // user completely untouched and moves to the next row.
                                continue;
                            case ImportConflictResult.Overwrite:
                                break;
                        }
                    }
                    finally
                    {
                        ShowLoader();
                    }
                }

                keyUser.Name = user.Name;
                // An empty surname is stored as null.
                keyUser.Surname = string.IsNullOrEmpty(user.Surname) ? null : user.Surname;
                keyUser.Email = user.Email;
                keyUser.Phone = user.Phone;
                keyUser.LastSavedOffline = true;
                keyUser.KeyType = KeyType.StandardId;

                // Ensures a list exists before HandleKey adds keys to it.
                keyUser.Keys ??= new List<UserKey>();

                // An unparsable date that is not "unlim" leaves DateEnd as it was, which is its
                // default for a new user.
                if (!string.IsNullOrEmpty(user.ExpireDate) && DateTime.TryParse(user.ExpireDate, out var expireDateTime))
                {
                    keyUser.DateEnd = expireDateTime;
                }

                // "unlim" is not a date, so the parse above fails for it. This comparison is
                // case-sensitive, so "Unlim" leaves DateEnd unchanged.
                if (!string.IsNullOrEmpty(user.ExpireDate) && user.ExpireDate.Equals("unlim"))
                {
                    keyUser.DateEnd = null;
                }

                // For example, "true" or "True" gives IsActive false, and "0" gives IsActive true.
                // Any other non-empty text, such as "yes", leaves IsActive unchanged.
                if (!string.IsNullOrEmpty(user.Blocked))
                {
                    if (bool.TryParse(user.Blocked, out var parsedBool))
                    {
                        keyUser.IsActive = !parsedBool;
                    }
                    else if (user.Blocked == "0" || user.Blocked == "1")
                    {
                        keyUser.IsActive = user.Blocked == "0";
                    }
                }

                // An access right or department name with no exact match in the database is
                // ignored, and the previous id is kept.
                if (!string.IsNullOrEmpty(user.AccessRightsName)
                    && await context.KeyUsersAccessRights.AnyAsync(d => d.Name == user.AccessRightsName))
                {
                    keyUser.KeyUserAccessRightsId = (await context.KeyUsersAccessRights.FirstAsync(d => d.Name == user.AccessRightsName)).Id;
                }

                if (!string.IsNullOrEmpty(user.DepartmentName) &&
                    await context.Departments.AnyAsync(d => d.Name == user.DepartmentName))
                {
                    keyUser.DepartmentId = (await context.Departments.FirstAsync(d => d.Name == user.DepartmentName)).Id;
                }

                // Each of the three slots is parsed on its own. An invalid cell drops only that
                // key, and HandleKey may raise its own conflict popup per key.
                var key1 = ParseKey(user.Key1, KeyNumber.Key1);
                var key2 = ParseKey(user.Key2, KeyNumber.Key2);
                var key3 = ParseKey(user.Key3, KeyNumber.Key3);
                await HandleKey(keyUser, key1, context);
                await HandleKey(keyUser, key2, context);
                await HandleKey(keyUser, key3, context);

                // Existing users are already tracked by the context, so only users with Id 0 need
                // adding.
                if (keyUser.Id == 0)
                {
                    addUsers.Add(keyUser);
                }
            }

            // Only the new users count toward the limit. If it is reached, an error is shown and
            // the exception stops the import before anything is added or committed.
            if (await ((IEvvirenLimitsDbService)context).IsReachLimitAsync(addUsers))
            {
                DisplayError(AppResource.LimitReached);
                throw new OperationCanceledException();
            }

            await context.KeyUsers.AddRangeAsync(addUsers);
            await context.CommitAsync();
        }

        /// <summary>
        /// A card that is not yet assigned is attached straight away. For one that is, Skip drops
        /// it, Overwrite replaces the stored key with this one, and Cancel aborts the import.
        /// </summary>
        private async Task HandleKey(KeyUser keyUser, UserKey key, IDataContext context)
        {
            // A null key from ParseKey means the cell was empty or invalid, and it is skipped.
            if (key == null)
            {
                return;
            }

            var isCardAssigned = await _keyUserService.IsCardAssigned(context, key.Key);
            if (!isCardAssigned)
            {
                keyUser.Keys.Add(key);
                return;
            }

            // The popup shows the card number taken from the key bytes and uses the KeyExists
            // reason.
            var conflictResult = await HandleImportConflict(keyUser, key.Key.GetCardNumber().ToString());
            switch (conflictResult)
            {
                case ImportConflictResult.Cancel:
                    throw new OperationCanceledException();
                case ImportConflictResult.Skip:
                    break;
                case ImportConflictResult.Overwrite:
                    // The stored key with the same bytes is loaded and removed, then the imported
                    // key is attached to this user. Both changes wait for the final commit.
                    context.UserKeys.Remove(await context.UserKeys.FirstAsync(d => d.Key == key.Key));
                    keyUser.Keys.Add(key);
                    break;
            }
        }

        /// <summary>
        /// Awaits the user's popup choice. A null key means the conflict is about an existing user
        /// rather than an assigned card.
        /// </summary>
        private async Task<ImportConflictResult> HandleImportConflict(KeyUser keyUser, string key = null)
        {
            // The source must be created before navigating, so that OnNavigatedTo already finds it
            // when the popup returns its result.
            _importConflictTaskCompletionSource = new TaskCompletionSource<ImportConflictResult>();
            await NavigationService.NavigateAsync(
                "ImportConflictPopup",
                (
                    "ImportConflictNavigationData",
                    new ImportConflictNavigationData
                    {
                        Name = $"{keyUser.Name} {keyUser.Surname}",
                        Key = key,
                        Reason = key == null
                            ? ImportConflictReason.UserExistsOnController
                            : ImportConflictReason.KeyExists
                    }
                )
            );
            // Stays suspended until OnNavigatedTo sets the result. Nothing else in the view model
            // completes this task.
            var result = await _importConflictTaskCompletionSource.Task;
            return result;
        }

        /// <summary>
        /// Returns null, so the key slot is left out, when the cell is empty, has no ';', does not
        /// split into exactly two parts, or has a second part that is not a uint. For example
        /// "Rfid;3508450515" gives an Rfid key, but "Pincode;;44455" splits into three parts and
        /// is dropped.
        /// </summary>
        private UserKey ParseKey(string key, KeyNumber number)
        {
            // A cell such as "44455" without a separator yields no key.
            if (string.IsNullOrEmpty(key) || !key.Contains(";"))
            {
                return null;
            }

            var keyData = key.Split(';');
            // Exactly two parts are required.
            if (keyData.Length != 2)
            {
                return null;
            }

            var userKey = new UserKey
                {
                    Number = number,
                    DateIssued = DateTime.UtcNow
                };

            // Type matching ignores case, so "rfid" works. An unknown type name keeps the default
            // Type but still produces a key if the number is valid.
            if (Enum.TryParse(typeof(UserKeyType), keyData[0], true, out var type) && type is UserKeyType userType)
            {
                userKey.Type = userType;
            }

            // The number must fit a uint. "Rfid;3508450515" is accepted, but "Rfid;5000000000"
            // exceeds 4294967295 and the key is dropped.
            if (string.IsNullOrEmpty(keyData[1])
                || !uint.TryParse(keyData[1], out var representationNumber))
            {
                return null;
            }

            // Key always holds the card bytes of the number. Only a Pincode also keeps the digits
            // as text, so "Pincode;44455" sets Representation to "44455".
            userKey.Key = representationNumber.GetCardBytes();
            if (userKey.Type == UserKeyType.Pincode)
            {
                userKey.Representation = representationNumber.ToString();
            }

            return userKey;
        }

        #endregion
    }
}
