/*
 * Prepares the app at startup and then hands off to the first real page. On navigation it starts
 * Init on a background task. Init initializes the local database, generates encryption keys,
 * optionally logs in to the cloud with stored credentials, and initializes the limits provider
 * with record counts from the database. Navigation is then resolved on the main thread. An
 * exception goes to RestartLoading, which shows an alert, can delete the database file after a
 * SQLite error, and then calls Init again, so startup repeats until it gets through.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ControllerApp.Constants;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerSubModule.Models.Evviren;
using ControllerSubModule.Resources;
using ControllerSubModule.WebApi;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Prism.Navigation;
using Prism.Services;
using XamBasePacket.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ControllerApp.ViewModels
{
    public class SplashPageViewModel : EvvirenViewModelBase
    {
        #region Private fields

        private readonly IApp _app;
        private readonly IEncryptionService _encryptionService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IWebApiService _webApiService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IEvvirenSqLiteProvider _sqLiteProvider;
        private readonly IEvvirenDbContextFactory _dbContextFactory;
        private readonly IApiEvvirenLimitsProvider _limitsProvider;

        #endregion

        #region Constructor

        public SplashPageViewModel(IEncryptionService encryptionService, IAppSettingsService appSettingsService,
            IWebApiService webApiService, IApp app, IPageDialogService pageDialogService,
            IEvvirenSqLiteProvider sqLiteProvider, IApiEvvirenLimitsProvider limitsProvider,
            IUserDialogs dialogs, IEvvirenDbContextFactory dbContextFactory) : base(dialogs)
        {
            _encryptionService = encryptionService;
            _appSettingsService = appSettingsService;
            _webApiService = webApiService;
            _app = app;
            _pageDialogService = pageDialogService;
            _sqLiteProvider = sqLiteProvider;
            _limitsProvider = limitsProvider;
            _dbContextFactory = dbContextFactory;
        }

        #endregion

        #region Public overrides

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();

                // Init runs on the thread pool without being awaited, so this method returns at
                // once and Init's failures are handled inside Init, not here.
                Task.Run(() => Init().ConfigureAwait(false));
            }
            finally
            {
                LogMethodEnded();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs the whole startup sequence; the database context is created first because both the
        /// schema setup and the later row counts use it, and it is disposed before navigation
        /// starts.
        /// </summary>
        private async Task Init()
        {
            try
            {
                LogMethodStarted();

                IsBusy = true;

                await using (var context = _dbContextFactory.CreateEvvirenDbContext())
                {
                    await context.InitDb();

                    await _encryptionService.GenerateEncryptionKeys();

                    // Cloud login is tried only when cloud mode is on, the device reports internet
                    // access, and the Web API URL, email and password are all non-empty; otherwise
                    // the limits are set up from local counts alone.
                    if (_appSettingsService.IsCloud &&
                        Connectivity.NetworkAccess == NetworkAccess.Internet &&
                        !string.IsNullOrEmpty(_appSettingsService.WebApiUrl) &&
                        !string.IsNullOrEmpty(await _appSettingsService.GetCloudEmail()) &&
                        !string.IsNullOrEmpty(await _appSettingsService.GetCloudPassword()))
                    {
                        var response = await TaskWrapperHelper.WrapTaskWithApiResponse(_webApiService.Login(
                            _appSettingsService.WebApiUrl, await _appSettingsService.GetCloudEmail(),
                            await _appSettingsService.GetCloudPassword()), this, true);

                        // A failed request or an auth response rejected by HandleAuthResponse
                        // switches cloud mode off, and in those cases the limits provider is not
                        // initialized on this pass.
                        if (response.IsSuccess)
                        {
                            if (AuthHelper.HandleAuthResponse(response.Content, _pageDialogService))
                            {
                                await _appSettingsService.SaveCredentials(response);

                                // Counts are read from the same context: cards from KeyUsers,
                                // devices from ControlPoints and rights from KeyUsersAccessRights,
                                // so 12 key users, 3 control points and 40 rights give Cards 12,
                                // Devices 3, Right 40.
                                await _limitsProvider.Initialize(new LimitsRequest
                                {
                                    Cards = await context.KeyUsers.CountAsync(),
                                    Devices = await context.ControlPoints.CountAsync(),
                                    Right = await context.KeyUsersAccessRights.CountAsync()
                                });
                            }
                            else
                            {
                                _appSettingsService.IsCloud = false;
                            }
                        }
                        else
                        {
                            _appSettingsService.IsCloud = false;
                        }
                    }
                    else
                    {
                        await _limitsProvider.Initialize(new LimitsRequest
                        {
                            Cards = await context.KeyUsers.CountAsync(),
                            Devices = await context.ControlPoints.CountAsync(),
                            Right = await context.KeyUsersAccessRights.CountAsync()
                        });
                    }
                }

                // Init runs off the UI thread, so navigation is posted to the main thread; it is
                // reached only when every step above finished without throwing.
                Device.BeginInvokeOnMainThread(() => _app.ResolveInitialNavigation());
            }
            catch (Exception ex)
            {
                LogError(ex);

                // RestartLoading is not awaited; it calls Init again itself, so each failure leads
                // to another full attempt.
                RestartLoading(ex);
            }
            finally
            {
                IsBusy = false;

                LogMethodEnded();
            }
        }

        /// <summary>
        /// Shows the error to the user on the main thread and then retries Init; the retry happens
        /// whether or not the user agreed to delete the database.
        /// </summary>
        private async void RestartLoading(Exception ex)
        {
            try
            {
                LogMethodStarted();

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Only SQLite errors offer to delete the database file; every other exception
                    // gets a plain unknown-error alert with a single button.
                    if (ex is SqliteException)
                    {
                        var delete = await _pageDialogService.DisplayAlertAsync(AppResource.Waring,
                            $"{ErrorResource.DatabaseError}\n{AppResource.DeleteDatabaseFile}", AppResource.Ok, AppResource.Cancel);

                        if (delete && File.Exists(Constants.Constants.DatabasePath))
                        {
                            try
                            {
                                // The provider's connection is reset before the file is deleted;
                                // if the reset or the first delete throws, deletion is tried once
                                // more and both failures are logged rather than rethrown.
                                await _sqLiteProvider.ResetConnectionAsync();

                                File.Delete(Constants.Constants.DatabasePath);
                            }
                            catch (Exception e)
                            {
                                try
                                {
                                    File.Delete(Constants.Constants.DatabasePath);
                                }
                                catch (Exception deleteException)
                                {
                                    LogError(deleteException, "Clearing bad database failed");
                                }

                                LogError(e, "Clearing bad database failed");
                            }
                        }
                    }
                    else
                    {
                        await _pageDialogService.DisplayAlertAsync(AppResource.Waring,
                            ErrorResource.UnknownError, AppResource.Ok);
                    }
                });

                // Init catches its own exceptions and calls back into this method, so an error
                // that keeps happening keeps showing the alert and retrying.
                await Init();
            }
            finally
            {
                LogMethodEnded();
            }
        }

        #endregion
    }
}
