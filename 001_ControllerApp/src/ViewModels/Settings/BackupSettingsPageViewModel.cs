/*
 * Lets the user back up, share, restore and wipe the local SQLite database, and clear stored
 * reports and VI keys. Each action is a Prism command whose CanExecute is `!IsBusy`. Restore asks
 * for storage read and then write permission and picks a `.db3` file. It hands the file to
 * `BackupService` as a path or as bytes, then publishes update events, shows an alert and logs the
 * user out. Share writes a copy to the backup path and passes it to the platform share sheet.
 * Clearing the database deletes it through the context, resets the SQLite connection, removes the
 * file and re-initialises a fresh one, retrying on one SQLite error code.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Events;
using ControllerApp.Exceptions;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.Storage;
using ControllerApp.ViewModels.Base;
using ControllerSubModule.WebApi;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Polly;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamBasePacket.Helpers;
using SqLite = ControllerApp.Interfaces.SqLite;
using IApp = ControllerApp.Interfaces.IApp;

namespace ControllerApp.ViewModels.Settings
{
	public class BackupSettingsPageViewModel : BaseTabbedViewModel
	{
		protected readonly IPageDialogService PageDialogService;
		protected readonly ICustomShareFile ShareFile;
		protected readonly IEventAggregator EventAggregator;
		protected readonly IReportsService ReportsService;
		protected readonly IWebApiService WebApiService;
		protected readonly IUserKeyService KeyService;
		protected readonly IAppSettingsService AppSettingsService;
		protected readonly IBackupService BackupService;
		protected readonly IApp App;
		protected readonly SqLite.IEvvirenSqLiteProvider SqLiteProvider;
		protected readonly IUserDialogs _userDialogs;
		protected readonly SqLite.IEvvirenDbContextFactory ContextFactory;
		protected readonly INavigationService NavigationService;
		protected readonly IMapper Mapper;

		public BackupSettingsPageViewModel(INavigationService navigationService, IPageDialogService dialogService,
			ICustomShareFile share, IEventAggregator eventAggregator, IReportsService reportsService,
			IUserKeyService keyService, IWebApiService webApiService, IAppSettingsService appSettingsService, IBackupService backupService,
			IApp app, SqLite.IEvvirenSqLiteProvider sqLiteProvider, IUserDialogs userDialogs,
			SqLite.IEvvirenDbContextFactory contextFactory, IMapper mapper) : base(userDialogs)
		{
			NavigationService = navigationService;
			PageDialogService = dialogService;
			ShareFile = share;
			EventAggregator = eventAggregator;
			ReportsService = reportsService;
			KeyService = keyService;
			WebApiService = webApiService;
			AppSettingsService = appSettingsService;
			BackupService = backupService;
			App = app;
			SqLiteProvider = sqLiteProvider;
			_userDialogs = userDialogs;
			ContextFactory = contextFactory;
			Mapper = mapper;
		}

		/// <summary>
		/// Writes a copy of the live database to `path`, but only when the database file exists;
		/// otherwise it silently does nothing, so callers must check the destination themselves.
		/// The end log sits in `finally` so it is written even when `BackupDb` throws.
		/// </summary>
		private async Task CopyBackup(string path)
		{
			try
			{
				LogMethodStarted(nameof(CopyBackup));
				if (File.Exists(Constants.Constants.DatabasePath))
				{
					await BackupService.BackupDb(path);
				}
			}
			finally
			{
				LogMethodEnded(nameof(CopyBackup));
			}
		}

		#region -- Restore public properties --
		private DelegateCommand _restoreCommand;
		/// <summary>
		/// Created once on first access; `ObservesProperty` re-evaluates CanExecute whenever
		/// `IsBusy` changes, so the button is disabled while any handler that sets `IsBusy` is
		/// running.
		/// </summary>
		public DelegateCommand RestoreCommand =>
			_restoreCommand ??= new DelegateCommand(OnRestore, () => !IsBusy)
				.ObservesProperty(() => IsBusy);

		/// <summary>
		/// `async void` because it is a command handler: nothing awaits it, so every exception has
		/// to be caught here rather than reaching a caller.
		/// </summary>
		private async void OnRestore()
		{
			Xamarin.Essentials.FileResult fileData;
			try
			{
				LogMethodStarted(nameof(OnRestore));
				ShowLoader();
				// Write permission is only requested when read was granted; a refusal of either
				// ends the method quietly, and `finally` still hides the loader.
				var permissionsAccepted =
					await PermissionsHelper.PermissionsRequest<Permissions.StorageRead>(
						new PermissionsHelper.PermissionParameters { PageDialogService = PageDialogService });
				if (permissionsAccepted)
				{
					permissionsAccepted =
						await PermissionsHelper.PermissionsRequest<Permissions.StorageWrite>(
							new PermissionsHelper.PermissionParameters
							{
								PageDialogService = PageDialogService
							});
				}

				if (!permissionsAccepted)
				{
					return;
				}

				// `PickAsync` yields null when the user cancels the picker, which is treated as a
				// normal exit.
				var file = await FilePicker.PickAsync();
				fileData = file;
				if (fileData == null)
				{
					return;
				}

				// Case-insensitive suffix check: "backup.DB3" is accepted, while "backup.sqlite"
				// gets the unsupported-file alert and no restore.
				if (!fileData.FileName.EndsWith(".db3", StringComparison.OrdinalIgnoreCase))
				{
					await PageDialogService.DisplayAlertAsync(Resources.AppResource.Waring, Resources.AppResource.FileNotSupported, Resources.AppResource.Ok);
					return;
				}

				await Task.Run(async () =>
				{
					if (Device.RuntimePlatform == Device.Android && !string.IsNullOrEmpty(fileData.FullPath) &&
					    !fileData.FullPath.StartsWith("content", StringComparison.OrdinalIgnoreCase))
					{
						await BackupService.RestoreDb(fileData.FullPath);
					}
					else
					{
						await using var stream = await fileData.OpenReadAsync();
						await using var inMemoryStream = new MemoryStream();
						await stream.CopyToAsync(inMemoryStream);
						await BackupService.RestoreDb(inMemoryStream.ToArray());
					}
				});
				// Only reached when `RestoreDb` did not throw, so a failed restore never logs the
				// user out.
				await FinishRestore();
			}
			catch (ServiceException ex)
			{
				// Both catch blocks behave the same: show the exception message, or the
				// backup-error resource when it is null, then log.
				DisplayError(ex.Message ?? ControllerSubModule.Resources.ErrorResource.DatabaseBackupError);
				LogError(ex, nameof(OnRestore));
			}
			catch (Exception ex)
			{
				DisplayError(ex.Message ?? ControllerSubModule.Resources.ErrorResource.DatabaseBackupError);
				LogError(ex, nameof(OnRestore));
			}
			finally
			{
				HideLoader();
				LogMethodEnded(nameof(OnRestore));
			}
		}

		/// <summary>
		/// Events go out first so subscribers reload from the restored database. The alert is
		/// awaited, so logout only happens after the user dismisses it.
		/// </summary>
		private async Task FinishRestore()
		{
			EventAggregator.GetEvent<DatabaseUpdatedEvent>().Publish();
			EventAggregator.GetEvent<AccessRightsChangedEvent>().Publish();
			await PageDialogService.DisplayAlertAsync(Resources.AppResource.RestoreCompleted, null, Resources.AppResource.Ok);
			await App.LogOut();
		}
		#endregion -- Restore public properties --


		#region -- Share public properties --
		private DelegateCommand _shareCommand;
		public DelegateCommand ShareCommand =>
			_shareCommand ??= new DelegateCommand(OnShare, () => !IsBusy)
				.ObservesProperty(() => IsBusy);

		private async void OnShare()
		{
			try
			{
				LogMethodStarted(nameof(OnShare));
				IsBusy = true;
				ShowLoader();
				await Task.Run(() => CopyBackup(Constants.Constants.DatabaseBackup1Path));
				// Guards the share for the case where `CopyBackup` skipped the copy because no
				// database file existed.
				if (File.Exists(Constants.Constants.DatabaseBackup1Path))
				{
					// Shares the backup with the SQLite MIME type and the `Backup1` resource as
					// its title.
					ShareFile.ShareLocalFile(Constants.Constants.DatabaseBackup1Path,
						Resources.AppResource.Backup1,
						"application/x-sqlite3");
				}
			}
			catch (ServiceException ex)
			{
				LogError(ex, nameof(OnShare));
				DisplayError(ex.Message ?? ControllerSubModule.Resources.ErrorResource.DatabaseError);
			}
			catch (Exception ex)
			{
				DisplayError(ex.Message ?? ControllerSubModule.Resources.ErrorResource.DatabaseError);
				LogError(ex, nameof(OnShare));
			}
			finally
			{
				IsBusy = false;
				LogMethodEnded(nameof(OnShare));
				HideLoader();
			}
		}
		#endregion -- Share public properties --


		#region -- Clear reports public properties --
		private DelegateCommand _clearReportsCommand;
		public DelegateCommand ClearReportsCommand =>
			_clearReportsCommand ??= new DelegateCommand(OnClearReports, () => !IsBusy)
				.ObservesProperty(() => IsBusy);

		/// <summary>
		/// `IsBusy` is set before the confirmation dialog, so the command stays disabled while the
		/// dialog is open; cancelling returns and `finally` clears it.
		/// </summary>
		private async void OnClearReports()
		{
			try
			{
				LogMethodStarted(nameof(OnClearReports));
				IsBusy = true;
				var confirmed = await PageDialogService.DisplayAlertAsync(Resources.AppResource.ConfirmAction,
					Resources.AppResource.ClearLogsMessage, Resources.AppResource.Ok, Resources.AppResource.Cancel);
				if (!confirmed)
				{
					return;
				}

				ShowLoader();
				await Task.Run(() => ReportsService.DeleteAllReports());
				_userDialogs.ShowSuccessToast(Resources.AppResource.Success);
			}
			catch (ServiceException e)
			{
				// Only `ServiceException` produces a visible alert; any other exception is just
				// logged.
				LogError(e, nameof(OnClearReports));
				await PageDialogService.DisplayAlertAsync(Resources.AppResource.Waring, e.Message ?? ControllerSubModule.Resources.ErrorResource.DatabaseError, Resources.AppResource.Ok);
			}
			catch (Exception e)
			{
				LogError(e, nameof(OnClearReports));
			}
			finally
			{
				IsBusy = false;
				LogMethodEnded(nameof(OnClearReports));
				HideLoader();
			}
		}
		#endregion -- Clear reports public properties --


		#region -- Clear vi keys public properties --
		private DelegateCommand _clearViKeysCommand;
		public DelegateCommand ClearViKeysCommand =>
			_clearViKeysCommand ??= new DelegateCommand(OnClearViKeys, () => !IsBusy)
				.ObservesProperty(() => IsBusy);

		/// <summary>
		/// Cloud mode only. VI keys are deleted on the server first, and the local keys are cleared
		/// only if that call succeeded and its auth response was accepted.
		/// </summary>
		private async void OnClearViKeys()
		{
			try
			{
				LogMethodStarted(nameof(OnClearViKeys));
				// `ValidateCloud` shows its own error toast, so returning here needs no further
				// message.
				if (!ValidateCloud())
				{
					return;
				}
				ShowLoader();
				var confirmed = await PageDialogService.DisplayAlertAsync(
					Resources.AppResource.CleanViKeysTitle,
					Resources.AppResource.CleaViKeysDescription, Resources.AppResource.Ok,
					Resources.AppResource.Cancel);
				if (!confirmed)
				{
					return;
				}
				
				await Task.Run(async () =>
				{
					if (await ClearViKeys())
					{
						await KeyService.ClearViKeys();
					}
				});
			}
			catch (XamBasePacket.Exceptions.NoInternetException e)
			{
				// A missing connection is shown to the user but not logged; all other exceptions
				// are logged without a message.
				DisplayError(e.Message);
			}
			catch (Exception e)
			{
				LogError(e, nameof(OnClearViKeys));
			}
			finally
			{
				HideLoader();
				LogMethodEnded(nameof(OnClearViKeys));
			}
		}
		#endregion -- Clear vi keys public properties --


		#region -- Clear db public properties --
		private DelegateCommand _clearDbCommand;
		public DelegateCommand ClearDbCommand =>
			_clearDbCommand ??= new DelegateCommand(OnClearDb, () => !IsBusy)
				.ObservesProperty(() => IsBusy);

		/// <summary>
		/// Does nothing when the user cancels or when there is no database file to delete.
		/// </summary>
		private async void OnClearDb()
		{
			try
			{
				IsBusy = true;
				var confirmed = await PageDialogService.DisplayAlertAsync(Resources.AppResource.Waring,
					Resources.AppResource.DeleteDatabaseFile ?? "", Resources.AppResource.Ok, Resources.AppResource.Cancel);
				if (confirmed == false || !File.Exists(Constants.Constants.DatabasePath))
				{
					return;
				}

				ShowLoader();
				// Polly reruns `DeleteDb` up to 3 more times (4 attempts in all) only for a
				// `SqliteException` whose `SqliteErrorCode` is 0x8. Any other exception goes
				// straight to the catch blocks.
				await Task.Run(() => Policy.Handle<SqliteException>(e => e.SqliteErrorCode == 0x8).RetryAsync(3).ExecuteAsync(DeleteDb));
				_userDialogs.ShowSuccessToast(Resources.AppResource.Success);
			}
			catch (ServiceException ex)
			{
				// `DeleteDb` throws this with the database-error message when the context reports
				// the delete failed.
				DisplayError(ex.Message);
			}
			catch (Exception ex)
			{
				LogError(ex, nameof(OnClearDb));
				DisplayError(ControllerSubModule.Resources.ErrorResource.DatabaseError);
			}
			finally
			{
				IsBusy = false;
				HideLoader();
			}
		}

		/// <summary>
		/// Because a retry reruns the whole method, each step must cope with an earlier attempt
		/// having partly finished; the file-existence check serves that. The new database is
		/// created last, after the old one is gone.
		/// </summary>
		private async Task DeleteDb()
		{
			await using (var context = ContextFactory.CreateEvvirenDbContext())
			{
				var clear = await context.DeleteDatabase();
				if (!clear)
				{
					throw new ServiceException(ControllerSubModule.Resources.ErrorResource.DatabaseError);
				}
			}

			// The provider's connection is reset before the file is deleted, so the delete does
			// not race an open handle on the old file.
			await SqLiteProvider.ResetConnectionAsync();
			if (File.Exists(Constants.Constants.DatabasePath))
			{
				File.Delete(Constants.Constants.DatabasePath);
			}

			// A new context is needed because the first one is already disposed and the connection
			// has been reset.
			await using var secondContext = ContextFactory.CreateEvvirenDbContext();
			await secondContext.InitDb(false, 5, false);
		}
		#endregion -- Clear db public properties --

		/// <summary>
		/// Adds logging around the base call; an exception from `base.Initialize` is logged and
		/// swallowed rather than failing navigation.
		/// </summary>
		public override void Initialize(INavigationParameters parameters)
		{
			try
			{
				LogMethodStarted(nameof(Initialize));
				base.Initialize(parameters);
			}
			catch (Exception e)
			{
				LogError(e, nameof(Initialize));
			}
			finally
			{
				LogMethodEnded(nameof(Initialize));
			}
		}

		/// <summary>
		/// The toast is marshalled to the main thread because callers such as `DeleteDb` paths can
		/// run inside `Task.Run`. A null message becomes the unknown-error text; the base handling
		/// runs as well.
		/// </summary>
		public override void DisplayError(string error)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				_userDialogs.ShowErrorToast(error ?? ControllerSubModule.Resources.ErrorResource.UnknownError);
			});
			base.DisplayError(error);
		}

		private bool ValidateCloud()
		{
			if (AppSettingsService.IsCloud)
			{
				return true;
			}

			_userDialogs.ShowErrorToast(ControllerSubModule.Resources.ErrorResource.CloudUnavailable);
			return false;
		}

		/// <summary>
		/// The API call is wrapped with this view model and `true`. It returns true only when the
		/// response is successful and `AuthHelper` accepts its content, with the Error resource as
		/// the alert title.
		/// </summary>
		private async Task<bool> ClearViKeys()
		{
			var response =
				await TaskWrapperHelper.WrapTaskWithApiResponse(WebApiService.DeleteAllViKeys(), this, true);
			return response.IsSuccess && AuthHelper.HandleAuthResponse(response.Content, PageDialogService,
				Resources.AppResource.Error);
		}
	}
}
