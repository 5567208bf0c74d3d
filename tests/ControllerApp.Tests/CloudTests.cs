using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerSubModule.Models.Evviren;
using ControllerApp.Services.SqLite;
using Microsoft.EntityFrameworkCore;
using Prism.Navigation;
using Xunit;

namespace ControllerApp.Tests
{
    /// <summary>
    /// The cloud jobs against the fixture's cloud stand-in: J34 account, J3 limits, J36 clean data,
    /// and a failed sign-in at the start.
    /// </summary>
    [Collection("app")]
    public class CloudTests
    {
        /// <summary>
        /// There is one fixture for the whole collection, so accounts, rows and settings left by
        /// one test are still there for the next.
        /// </summary>
        private readonly AppFixture _app;

        public CloudTests(AppFixture app) => _app = app;

        [Fact]
        public void J34_CloudAccount_RegisterWithTheMailedCode_ChangePassword_SignOut_LogIn_ForgottenPassword()
        {
            // A new address each run means the cloud's existing accounts never clash with this
            // registration.
            var email = $"j34-{Guid.NewGuid():N}@test.example";
            try
            {
                OpenCloudAccount();
                Tap("Register");
                var form = _app.Phone.WaitFor("[RegisterPage]");
                Assert.Contains(_app.Cloud.BaseUrl, form);
                Type("<Email>", email);
                // These are fixed element numbers on the register form, not Find lookups, so they
                // break if the form's element order changes.
                _app.Phone.Run("type 4 password1");
                _app.Phone.Run("type 5 password1");
                _app.Phone.Run("toggle 6");
                Tap("button: Send");
                _app.Phone.WaitFor("<You will receive");
                Type("<You will receive", _app.Cloud.PendingCode(email));
                Tap("button: OK");
                Assert.Contains("Account | " + email, _app.Phone.WaitFor("[CloudSettingsPage]"));
                Assert.NotNull(_app.Cloud.FindAccount(email));

                Tap("Change Password");
                _app.Phone.WaitFor("[ChangePasswordPage]");
                _app.Phone.Run("type 2 password1");
                _app.Phone.Run("type 4 password2");
                _app.Phone.Run("type 6 password2");
                Tap("button: Send");
                _app.Phone.WaitFor("[CloudSettingsPage]");
                // The new password is checked on the cloud's copy of the account, not on the
                // screen.
                Assert.Equal("password2", _app.Cloud.FindAccount(email).Password);

                Tap("Sign out");
                Assert.Contains("Account | Sign In", _app.Phone.WaitFor("Sign In"));
                // Signing out must also turn the app's cloud mode off.
                Assert.False(_app.Resolve<IAppSettingsService>().IsCloud);

                SignInOnScreen(email, "password2");
                Assert.True(_app.Resolve<IAppSettingsService>().IsCloud);

                Tap("Account");
                _app.Phone.WaitFor("== popup: [CloudSettingsPopup]");
                Tap("Forgot password");
                _app.Phone.WaitFor("== popup: [SimpleAddEditPopup]");
                Type("<Cloud email", email);
                Tap("button: OK");
                _app.Phone.WaitFor("? alert: Success");
                _app.Phone.Run("answer OK");
                // A reset mails a new password. The last mail to this address must carry exactly
                // the account's current password, which proves the reset changed it.
                var mail = _app.Cloud.Snapshot().Mails.Last(m => m.To == email);
                Assert.Equal("Your new password: " + _app.Cloud.FindAccount(email).Password, mail.Body);
            }
            finally
            {
                // This runs even after a failed assertion, so the next test starts signed out.
                SignOut();
            }
        }

        [Fact]
        public async Task J3_LimitsPage_ShowsTheCloudPlan_BesideTheDbCounts_AndAnAddAtCapacityIsRefused()
        {
            var email = $"j3-{Guid.NewGuid():N}@test.example";
            _app.Cloud.AddAccount(email, "password1");
            int users, rights;
            await using (var context = (EvvirenDbContext)_app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext())
            {
                users = await context.KeyUsers.CountAsync();
                rights = await context.KeyUsersAccessRights.CountAsync();
            }
            // MaxCards is the current user count plus 1234, so the limit is a number the assertion
            // can recognise. MaxAccessRights equals the current rights count, so the rights table
            // is already full and any add must be refused.
            var plan = CloudApi.CloudServer.FreePlan();
            plan.MaxCards = users + 1234;
            plan.MaxAccessRights = rights;
            _app.Cloud.SetLimits(email, plan);
            try
            {
                OpenCloudAccount();
                SignInOnScreen(email, "password1");

                _app.Home();
                _app.Phone.Run("menu");
                var limits = _app.Phone.Run("tap 1");

                Assert.Contains("[LimitsInformationPage]", limits);
                // Removing the "[n] label: " prefixes joins the labels onto text lines. The Users
                // row must then show the DB count followed by 1234, which is MaxCards minus that
                // count (5 users give MaxCards 1239 and then 1234).
                Assert.Matches($@"Users\s*\n?.*{users}\b.*\b1234\b", Regex.Replace(limits, @"\[\d+\] label: ", " "));
                // Opening the limits page must also have reported the local user count to the
                // cloud.
                Assert.Equal(users, _app.Cloud.FindAccount(email).LastReportedUsage.Cards);

                _app.Home();
                _app.Phone.Run("menu");
                _app.Phone.Run("tap 6");
                _app.Phone.WaitFor("[KeyUserRightsPage]");
                // The first toolbar element is tapped. With the rights already at the plan's
                // maximum, the page must show the limit alert and stay open.
                Tap("toolbar:");
                Assert.Contains("[KeyUserRightsPage]", _app.Phone.WaitFor("? alert: Limit reached"));
                _app.Phone.Run("answer OK");
            }
            finally
            {
                // The plan is removed and the limits provider reloaded, so later tests do not
                // inherit the full-capacity limits.
                _app.Cloud.SetLimits(email, null);
                await _app.Resolve<IApiEvvirenLimitsProvider>().Initialize();
                SignOut();
            }
        }

        [Fact]
        public void FailedSignInAtStart_LeavesTheAppOfflineOnTheControlPanel()
        {
            var email = $"start-{Guid.NewGuid():N}@test.example";
            _app.Cloud.AddAccount(email, "password1");
            var settings = _app.Resolve<IAppSettingsService>();
            // The stored password no longer matches the cloud account, which mimics a password
            // changed on another device. Navigating to the splash page then repeats the start-up
            // sign-in.
            _app.Run(async () =>
            {
                await settings.SetCloudEmail(email);
                await settings.SetCloudPassword("changed-elsewhere");
                settings.IsCloud = true;
            });

            _app.Run(() => _app.Resolve<INavigationService>().NavigateAsync("/SplashPage"));

            var screen = _app.Phone.WaitFor("? alert: Warning: Wrong password");
            _app.Phone.Run("answer OK");
            Assert.Contains("[ControlPanelPage]", _app.Phone.WaitFor("Control Panel"));
            Assert.False(settings.IsCloud);
            _app.Phone.Run("menu");
            Assert.Contains("[LimitsInformationPage]", _app.Phone.Run("tap 1"));
            SignOut();
        }

        [Fact]
        public async Task J36_CleanData_Reports_ViKeysLocalAndCloud_AndTheWholeDatabase()
        {
            var email = $"j36-{Guid.NewGuid():N}@test.example";
            _app.Cloud.AddAccount(email, "password1");
            // Other tests' rows stay in the shared database: a plan that holds them lets it be restored.
            _app.Cloud.SetLimits(email, new ControllerSubModule.Models.Evviren.LimitsDto { MaxCards = 2000, MaxDevices = 100, MaxVirtualKeys = 5, MaxAccessRights = 100 });
            var factory = _app.Resolve<IEvvirenDbContextFactory>();
            var backup = Path.Combine(_app.DataDir, "j36-backup.db3");
            int controllerId;
            try
            {
                OpenCloudAccount();
                SignInOnScreen(email, "password1");
                // The cloud issues a virtual key. Its value is stored as a local ViKey below, so
                // both the cloud and the database hold one for the clear step to remove.
                var issued = _app.Run(() => _app.Resolve<IWebApiService>().GetViKey());
                Assert.True(issued.Content.Status);
                await using (var context = (EvvirenDbContext)factory.CreateEvvirenDbContext())
                {
                    var controller = new ControlPoint { Name = "j36-" + Guid.NewGuid().ToString("N") };
                    await context.AddAsync(controller);
                    var user = new KeyUser { Name = "j36-user", Keys = new[] { new UserKey { Type = UserKeyType.ViKey, RawKey = issued.Content.Data.Key.Value } } };
                    await context.AddAsync(user);
                    await context.SaveChangesAsync();
                    // The generated Id exists only after the first save, and the report row needs
                    // it as its ControllerId.
                    controllerId = controller.Id;
                    await context.AddAsync(new Report { ControllerId = controllerId, EventTime = DateTimeOffset.Now });
                    await context.SaveChangesAsync();
                }

                _app.Home();
                _app.Phone.Run("menu");
                _app.Phone.Run("tap 10");
                Tap("Database maintain");
                _app.Phone.WaitFor("[DatabaseMaintainPage]");

                Tap("Clear reports");
                _app.Phone.WaitFor("? alert");
                _app.Phone.Run("answer OK");
                Tap("Clear ViKeys");
                _app.Phone.WaitFor("? alert");
                _app.Phone.Run("answer OK");
                // Clearing finishes after the alert is answered, so this polls until both the
                // cloud's ViKey list and the local ViKey rows are empty.
                await WaitUntil(async () => _app.Cloud.FindAccount(email).ViKeys.Count == 0 && !await Any(factory, c => c.UserKeys.AnyAsync(k => k.Type == UserKeyType.ViKey)));
                Assert.False(await Any(factory, c => c.Reports.AnyAsync()));

                // The backup is taken before the reset so that finally can bring back the rows
                // other tests rely on.
                await _app.Resolve<IBackupService>().BackupDb(backup);
                Tap("Reset database");
                _app.Phone.WaitFor("? alert");
                _app.Phone.Run("answer OK");
                await WaitUntil(async () => !await Any(factory, c => c.ControlPoints.AnyAsync(p => p.Id == controllerId)));
                await using (var context = (EvvirenDbContext)factory.CreateEvvirenDbContext())
                {
                    Assert.False(await context.ControlPoints.AnyAsync(c => c.Id == controllerId));
                    // After the reset the test controller is gone and the default "24/7" schedule
                    // is present.
                    Assert.Contains(context.KeyAccessSchedules, s => s.Name == "24/7");
                }
            }
            finally
            {
                // The backup was taken after the j36 rows were added, so restoring it brings them
                // back and they are deleted again here.
                if (File.Exists(backup))
                {
                    await _app.Resolve<IBackupService>().RestoreDb(backup);
                    await using var context = (EvvirenDbContext)factory.CreateEvvirenDbContext();
                    context.ControlPoints.RemoveRange(context.ControlPoints.Where(c => c.Name.StartsWith("j36-")));
                    context.KeyUsers.RemoveRange(context.KeyUsers.Where(u => u.Name == "j36-user"));
                    await context.SaveChangesAsync();
                }
                SignOut();
            }
        }

        [Fact]
        public void J11_FirmwareCheck_FindsANewerVersionForTheModel_AndNoneWhenUpToDate()
        {
            var email = $"j11-{Guid.NewGuid():N}@test.example";
            _app.Cloud.AddAccount(email, "password1");
            _app.Cloud.SetFirmware("LRM2CRS", "2.6");
            try
            {
                OpenCloudAccount();
                SignInOnScreen(email, "password1");
                var api = _app.Resolve<IWebApiService>();

                var older = _app.Run(() => api.CheckUpdate("LRM2CRS", "2.5.0"));
                var current = _app.Run(() => api.CheckUpdate("LRM2CRS", "2.6"));

                Assert.Equal("2.6", older.Content.Update);
                Assert.Equal("127.0.0.1", older.Content.Info.Ip);
                Assert.Equal("0", current.Content.Update);
            }
            finally
            {
                SignOut();
            }
        }

        /// <summary>
        /// Each query gets a new context, so it sees what other contexts have committed, and the
        /// context is disposed once the query finishes.
        /// </summary>
        private static async Task<bool> Any(IEvvirenDbContextFactory factory, Func<EvvirenDbContext, Task<bool>> query)
        {
            await using var context = (EvvirenDbContext)factory.CreateEvvirenDbContext();
            return await query(context);
        }

        /// <summary>
        /// The check is polled up to 100 times, 100 ms apart (about 10 s). A final assertion then
        /// fails the test if the condition never became true.
        /// </summary>
        private static async Task WaitUntil(Func<Task<bool>> done)
        {
            for (var i = 0; i < 100 && !await done(); i++)
                await Task.Delay(100);
            Assert.True(await done());
        }

        private void OpenCloudAccount()
        {
            _app.Home();
            _app.Phone.Run("menu");
            _app.Phone.Run("tap 10");
            Tap("Cloud account");
            _app.Phone.WaitFor("[CloudSettingsPage]");
        }

        /// <summary>
        /// The page must be back with the email shown in the Account row before this returns, which
        /// proves the sign-in succeeded.
        /// </summary>
        private void SignInOnScreen(string email, string password)
        {
            Tap("Account");
            _app.Phone.WaitFor("== popup: [CloudSettingsPopup]");
            Type("<Cloud email>", email);
            Type("<Cloud password>", password);
            Tap("button: OK");
            Assert.Contains("Account | " + email, _app.Phone.WaitFor("== page: Cloud account [CloudSettingsPage]"));
        }

        /// <summary>
        /// Credentials are cleared through the settings service rather than the screen, which works
        /// whatever page is open. Reloading the limits provider drops any cloud plan.
        /// </summary>
        private void SignOut() => _app.Run(async () =>
        {
            await _app.Resolve<IAppSettingsService>().ClearCloudCredentials();
            await _app.Resolve<IApiEvvirenLimitsProvider>().Initialize();
        });

        // Taps the first element whose line on the screen contains the text.
        private string Tap(string text) => _app.Phone.Run("tap " + Find(text));

        private string Type(string text, string value) => _app.Phone.Run($"type {Find(text)} {value}");

        /// <summary>
        /// This reads the current screen and throws when no numbered element line contains the
        /// text.
        /// </summary>
        private int Find(string text) => AppFixture.ItemOf(_app.Phone.Screen(), text);
    }
}
