/*
 * Drives the controller app end to end through a scripted phone screen for key assignment, ViKey
 * sharing, the online event monitor, report presets, report runs and report export. Each test
 * first creates its own simulated controller device with AddController and, if needed, a key user
 * with AddUser. Both write straight into the app's database and register undo actions in _cleanup,
 * which Dispose runs in the order they were added. The tests then tap screen elements by number
 * and wait for page markers in the screen text. Results are checked in three places: view-model
 * objects passed as navigation parameters, the database, and the share requests the host screen
 * records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using Microsoft.EntityFrameworkCore;
using Prism.Navigation;
using Xamarin.Forms.Internals;
using Xunit;

namespace ControllerApp.Tests
{
    /// <summary>
    /// J17 assign a key, J27 online monitor, J29 report presets, J30 run a report, J31 export it.
    /// </summary>
    [Collection("app")]
    public class EventsAndReportsTests : IDisposable
    {
        /// <summary>
        /// Seeds controller serial numbers per process as (ProcessId % 1000) * 10 added to 300000.
        /// For example, process 4321 gives 303210, and its first controller gets 303211 after the
        /// increment in AddController.
        /// </summary>
        private static int _serial = 300000 + Environment.ProcessId % 1000 * 10;
        private readonly AppFixture _app;

        /// <summary>
        /// Undo steps registered by tests and helpers: device disposal, row deletion, and restoring
        /// settings or credentials.
        /// </summary>
        private readonly List<Action> _cleanup = new List<Action>();

        public EventsAndReportsTests(AppFixture app) => _app = app;

        /// <summary>
        /// Runs the undo steps in registration order, after every test in this class.
        /// </summary>
        public void Dispose() => _cleanup.ForEach(a => a());

        [Fact]
        public void J17_AssignKey_ReadsTheCardAtTheChosenController_AndRefusesACardAlreadyAssigned()
        {
            // The controller is stored first so the key page's picker can offer it and the
            // simulated device can answer the card read.
            var (device, cp) = AddController("J17 door");
            var card = NewCard();
            var key = OpenKeyAssign(cp);
            // OpenKeyAssign saved this controller's id as the last choice, so the page must open
            // with it already selected.
            Assert.Contains($"picker:  = {cp.Name}", _app.Phone.Screen());

            PresentCardWhenAsked(device, card);
            _app.Phone.WaitFor("[ControlPanelPage]");
            // The page writes its result into the same KeyVm instance passed as a navigation
            // parameter, so the test reads the outcome from that object.
            Assert.Equal(UserKeyType.RFID, key.Type);
            Assert.Equal(card.GetCardBytes(), key.Key);

            // Once the card belongs to a stored user, a second read of the same card must be
            // refused.
            AddUser("Ann", card, null);
            var again = OpenKeyAssign(cp);
            PresentCardWhenAsked(device, card);
            Assert.Contains("Already assigned", _app.Phone.WaitFor("Already assigned"));
            // A refusal keeps the user on the assign page and leaves the new key object without a
            // key.
            Assert.Contains("[KeyAssignPage]", _app.Phone.Screen());
            Assert.Null(again.Key);
        }

        [Fact]
        public void J17_AssignKey_ManualCardSerialAndPinCode_AreStoredInTheKey_AndDuplicatesRefused()
        {
            var (device, cp) = AddController("J17 manual");
            var taken = NewCard();
            AddUser("Ben", taken, null);

            var wiegand = OpenKeyAssign(cp);
            // Numbered screen elements: 7 and 8 are the two manual number fields and 9 confirms.
            _app.Phone.Run("type 7 12");
            _app.Phone.Run("type 8 3456");
            _app.Phone.Run("tap 9");
            // Checks the exact key bytes the page builds from facility 12 and card 3456, and the
            // text form it keeps alongside them.
            Assert.Equal(new byte[] { 0, 12, 0x0D, 0x80, 0, 0 }, wiegand.Key);
            Assert.Equal("12;3456", wiegand.Representation);

            var serial = OpenKeyAssign(cp);
            _app.Phone.Run("toggle 6"); // serial number instead of facility and card number
            _app.Phone.Run($"type 7 {taken}");
            // The serial typed here is the card already held by Ben, so saving must fail.
            var refused = _app.Phone.Run("tap 8");
            Assert.Contains("Already assigned", refused);
            Assert.Null(serial.Key);

            var pin = OpenKeyAssign(cp);
            // An eight-digit code from 10,000,000 to 99,999,998, which always fits a uint for the
            // byte comparison below.
            var code = Random.Shared.Next(10_000_000, 99_999_999).ToString();
            _app.Phone.Run($"type 12 {code}");
            _app.Phone.Run("tap 13");
            Assert.Equal(UserKeyType.Pincode, pin.Type);
            Assert.Equal(uint.Parse(code).GetCardBytes(), pin.Key);
        }

        [Fact]
        public void J17_AssignViKey_NeedsTheCloud_ThenTakesANewKeyFromTheSignedInAccount()
        {
            var (device, cp) = AddController("J17 vikey");
            var offline = OpenKeyAssign(cp);
            // Without signed-in cloud access the ViKey button only warns and sets nothing on the
            // key.
            Assert.Contains("Cloud access is required", _app.Phone.Run("tap 15"));
            Assert.Null(offline.Type);

            var email = $"j17-{Guid.NewGuid():N}@example.com";
            _app.Cloud.AddAccount(email, "secret1");
            var settings = _app.Resolve<IAppSettingsService>();
            try
            {
                // Reproduces the sign-in steps directly, so the later key request goes to this
                // fresh account.
                _app.Run(async () =>
                {
                    // what the cloud account popup does on OK
                    var response = await _app.Resolve<IWebApiService>().Login(settings.WebApiUrl, email, "secret1");
                    await settings.SaveCredentials(response);
                    await settings.SetCloudEmail(email);
                    settings.IsCloud = true;
                });
                var key = OpenKeyAssign(cp);
                _app.Phone.Run("tap 15"); // Video Identifikation aufbuchen
                _app.Phone.WaitFor("[ControlPanelPage]");

                // The fake cloud must have issued exactly one ViKey to the account, and the key
                // must carry its value and password.
                var issued = _app.Cloud.FindAccount(email).ViKeys.Single();
                Assert.Equal(UserKeyType.ViKey, key.Type);
                Assert.Equal(issued.Value, key.RawKey);
                Assert.Equal(issued.Password, key.AdditionalData);
                // Only the last two bytes of the stored key are checked; the first four are
                // skipped.
                Assert.Equal(new byte[] { 0, 1 }, key.Key.Skip(4));
            }
            finally
            {
                // Signs out even when an assertion fails, then runs the limits provider's
                // Initialize again under the signed-out settings.
                _app.Run(async () =>
                {
                    await settings.ClearCloudCredentials();
                    await _app.Resolve<IApiEvvirenLimitsProvider>().Initialize();
                });
            }
        }

        [Fact]
        public void J18_ShareViKey_PreparesTheFile_AndHandsItToTheShareService()
        {
            var email = $"j18-{Guid.NewGuid():N}@example.com";
            _app.Cloud.AddAccount(email, "secret1");
            var settings = _app.Resolve<IAppSettingsService>();
            // Registered before signing in, so the credentials are cleared even if the steps below
            // fail.
            _cleanup.Add(() => _app.Run(() => settings.ClearCloudCredentials()));
            var issued = _app.Run(async () =>
            {
                var response = await _app.Resolve<IWebApiService>().Login(settings.WebApiUrl, email, "secret1");
                await settings.SaveCredentials(response);
                settings.IsCloud = true;
                return (await _app.Resolve<IWebApiService>().GetViKey()).Content.Data.Key;
            });
            // A user holding the issued ViKey, stored directly so the settings page has a ViKey
            // key to share.
            var user = new KeyUser
            {
                Name = "Vera", Surname = "Share",
                Keys = new[] { new UserKey { Number = KeyNumber.Key1, Type = UserKeyType.ViKey, RawKey = issued.Value, AdditionalData = issued.Password,
                    Key = issued.Value.GetCardBytes(), DateIssued = DateTime.Now } }
            };
            _app.Run(async () =>
            {
                await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
                await context.KeyUsers.AddAsync(user);
                await context.CommitAsync();
            });
            _app.Run(() => _app.Resolve<INavigationService>().NavigateAsync("KeyUserSettingsPage", ("KeyUserVm", _app.Resolve<IMapper>().Map<KeyUserVm>(user))));
            _app.Phone.WaitFor("[KeyUserSettingsPage]");

            _app.Phone.Invoke(() =>
            {
                // Takes the view model of the newest KeyUserSettingsPage in the visual tree; the
                // command runs on the UI thread through Invoke.
                var vm = (ControllerApp.ViewModels.KeyUsers.KeyUserSettingsPageViewModel)Xamarin.Forms.Application.Current.MainPage.Descendants()
                    .OfType<ControllerApp.Views.KeyUsers.KeyUserSettingsPage>().Last().BindingContext;
                vm.ShareCommand.Execute(vm.Keys.Single(k => k.Type == UserKeyType.ViKey));
            });

            // Polls up to 50 times at 100 ms, about five seconds, because the share request
            // arrives asynchronously after the command starts.
            for (var i = 0; i < 50 && Xamarin.Essentials.HostScreen.LastShareRequest?.Title != "ViKey"; i++) Thread.Sleep(100);
            var share = Xamarin.Essentials.HostScreen.LastShareRequest;
            Assert.Equal("ViKey", share.Title);
            Assert.Equal(Constants.Constants.TempViKeyFilePath, share.File.FullPath);
            Assert.NotEmpty(File.ReadAllBytes(share.File.FullPath));
        }

        /// <summary>
        /// Taps "Code aufbuchen" and holds the card to the reader once the popup asks for it.
        /// </summary>
        private void PresentCardWhenAsked(ControllerDevice.Device device, uint card)
        {
            _app.Phone.Run("tap 4");
            _app.Phone.WaitFor("[ProgressBarPopup]");
            // Waits until the device has a pending card read, so the card is not presented before
            // the app asks for it; the pause then lets the popup settle.
            WaitUntil(() => device.WaitingCardReads > 0);
            Thread.Sleep(500);
            device.PresentCard(card);
        }

        /// <summary>
        /// KeyAssignPage as a user's key slot opens it (KeyUserSettingsPage), with the controller
        /// chosen last time.
        /// </summary>
        private KeyVm OpenKeyAssign(ControlPoint cp)
        {
            var key = new KeyVm { Number = KeyNumber.Key1 };
            _app.Home();
            // Setting the saved id before navigating makes the page preselect this controller.
            _app.Resolve<IAppSettingsService>().KeyAssignControlPointSavedId = cp.Id;
            // A fresh KeyVm is passed in and returned, so callers can inspect what the page stored
            // in it.
            _app.Run(() => _app.Resolve<INavigationService>().NavigateAsync("KeyAssignPage", ("KeyVm", key), ("UserTitle", "Ann")));
            _app.Phone.WaitFor("[KeyAssignPage]");
            return key;
        }

        [Fact]
        public void J27_OnlineMonitor_ShowsAPresentedCardsEvent_PreviewsTheUser_AndOpensTheirInfo()
        {
            var (device, cp) = AddController("J27 door");
            var card = NewCard();
            var user = AddUser("Mona", card, device);
            var settings = _app.Resolve<IAppSettingsService>();
            // The monitor settings are global, so the previous value is restored by cleanup after
            // the test.
            var before = settings.OnlineEventsSettings;
            _cleanup.Add(() => settings.OnlineEventsSettings = before);
            settings.OnlineEventsSettings = new OnlineEventsSettings
            {
                FirstControlPointId = cp.Id, PhotoPreviewEnabled = true, PhotoDelay = 1
            };
            _app.Home();
            _app.Phone.Run("tap 5");
            _app.Phone.WaitFor("[OnlineEventsMonitorPage]");
            // The card is presented only after the monitor has opened a stream to the device; an
            // event sent earlier would not reach the page.
            WaitUntil(() => device.OpenStreams > 0);

            device.PresentCard(card);

            // AddUser gives every user the surname Test, so the preview shows it before the name.
            Assert.Contains($"label: Test {user.Name}", _app.Phone.WaitFor("[UserPreviewPopup]"));
            var row = _app.Phone.WaitFor($"row: ");
            Assert.Contains($"{cp.Name} | {user.Name} | Card entry Granted", row);

            _app.Phone.Run("tap 2");
            _app.Phone.Run("tap 3"); // filter: System events
            device.PresentCard(card);
            // A fixed pause is used because the check is that nothing appears, and there is no
            // marker to wait for.
            Thread.Sleep(1000);
            var filtered = _app.Phone.Screen();
            Assert.DoesNotContain(user.Name, filtered);
            Assert.DoesNotContain("[UserPreviewPopup]", filtered);

            _app.Phone.Run("tap 2");
            _app.Phone.Run("tap 2"); // filter: Key user events
            device.PresentCard(card);
            _app.Phone.WaitFor("[UserPreviewPopup]");
            _app.Phone.WaitFor($"| {user.Name} |");
            _app.Phone.Run("tap 3");
            Assert.Contains($"label: {user.Name}", _app.Phone.WaitFor("[KeyUserInfoPage]"));
        }

        [Fact]
        public void J29_ReportPresets_AddWithAControllerFilter_RenameAndDelete()
        {
            var (device, cp) = AddController("J29 door");
            // Six hex digits of a new GUID keep the name unique, so the StartsWith lookup in
            // Presets finds only this test's preset.
            var name = "J29 " + Guid.NewGuid().ToString("N").Substring(0, 6);
            NewPresetFor(name, cp);
            // Saves the preset left open by NewPresetFor.
            _app.Phone.Run("tap 1");
            var list = _app.Phone.WaitFor(name);
            var stored = Presets(name).Single();
            Assert.Equal(cp.Id, stored.ControlPointId);

            // The row's buttons are found by offset from the row's first tappable element; +2
            // opens editing.
            _app.Phone.Run($"tap {ItemOf(list, "tap: " + name) + 2}");
            _app.Phone.Run($"type 4 {name} renamed");
            _app.Phone.Run("tap 6");
            list = _app.Phone.WaitFor($"row: {name} renamed");
            // Presets matches by prefix, so the renamed row is still found under the old name.
            Assert.Equal($"{name} renamed", Presets(name).Single().Name);

            _app.Phone.Run($"tap {ItemOf(list, "tap: " + name) + 3}");
            list = _app.Phone.Run("tap 5"); // Delete
            Assert.DoesNotContain(name, list);
            Assert.Empty(Presets(name));
        }

        [Fact]
        public void J30_RunReport_DownloadsTheControllersLog_ShowsItsRows_AndOpensTheUser()
        {
            var (device, cp) = AddController("J30 door");
            var card = NewCard();
            var user = AddUser("Rita", card, device);
            // The card is presented before the report exists, so the controller's log already
            // holds the granted entry when the report downloads it.
            device.PresentCard(card);
            var name = "J30 " + Guid.NewGuid().ToString("N").Substring(0, 6);
            NewPresetFor(name, cp);

            _app.Phone.Run("tap 24"); // Run report
            _app.Phone.WaitFor("[ReportsResultPage]");
            var results = _app.Phone.WaitFor("Card entry Granted");
            Assert.Contains($"{cp.Name} | {user.Name} {user.Surname} | Card entry Granted", results);
            // The downloaded log must also be stored as report rows linked to this controller and
            // to the user's remote id.
            Assert.True(_app.Run(async () =>
            {
                await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
                return await context.Reports.AnyAsync(r => r.ControllerId == cp.Id && r.EventSource == user.RemoteId);
            }));

            _app.Phone.Run($"tap {ItemOf(results, user.Name)}");
            Assert.Contains($"label: {user.Name}", _app.Phone.WaitFor("[KeyUserInfoPage]"));

            // a department filter that matches nobody lists no event
            var reports = _app.Resolve<IReportsService>();
            // Department id -1 matches no stored department, so both the user-event and all-event
            // filters must return nothing.
            foreach (var type in new[] { EventType.User, EventType.All })
                Assert.Empty(_app.Run(() => reports.GetReportsBySettings(new ReportSettings
                {
                    ControlPointId = cp.Id, DepartmentId = -1, FromDate = DateTime.Now, ToDate = DateTime.Now, EventType = type
                })));
            // a preset without an end date lists the event
            Assert.NotEmpty(_app.Run(() => reports.GetReportsBySettings(new ReportSettings { ControlPointId = cp.Id, FromDate = DateTime.Now })));
            // a granted ViKey exit reads and shows as a granted exit
            var colour = new ControllerApp.Converters.Reports.ReportEventToColorConverter();
            Assert.Equal(ControllerApp.Resources.AppResource.ViKey_exit_Granted, ControllerEventType.VikeyExitGranted.GetEventText());
            // A granted ViKey exit must get the same colour as a granted card exit.
            Assert.Equal(colour.Convert(ControllerEventType.CardExitGranted, null, null, null), colour.Convert(ControllerEventType.VikeyExitGranted, null, null, null));
        }

        [Fact]
        public void J31_ExportReport_HandsACsvAndAnXlsxFileToTheShareService()
        {
            // The comma in the name checks CSV quoting against the unquoted XLSX cell.
            var (device, cp) = AddController("J31 door, main");
            var card = NewCard();
            var user = AddUser("Vera", card, device);
            device.PresentCard(card);
            // The preset is written straight to the database instead of through the settings page,
            // and covers all event types for today.
            var preset = new ReportSettings
            {
                Name = "J31 " + Guid.NewGuid().ToString("N").Substring(0, 6), ControlPointId = cp.Id,
                FromDate = DateTime.Now, ToDate = DateTime.Now, EventType = EventType.All
            };
            _app.Run(async () =>
            {
                await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
                await context.ReportSettings.AddAsync(preset);
                await context.CommitAsync();
            });
            _app.Home();
            _app.Phone.Run("menu");
            _app.Phone.Run("tap 8");
            var list = _app.Phone.WaitFor(preset.Name);
            _app.Phone.Run($"tap {ItemOf(list, "tap: " + preset.Name) + 1}"); // Run
            _app.Phone.WaitFor("[ReportsResultPage]");
            _app.Phone.WaitFor("Card entry Granted");

            _app.Phone.Run("tap 1");
            _app.Phone.Run("answer CSV");
            // The CSV is read from the file of the share request recorded after choosing CSV.
            var csv = File.ReadAllText(Xamarin.Essentials.HostScreen.LastShareRequest.File.FullPath);
            _app.Phone.Run("tap 1");
            _app.Phone.Run("answer XLSX");
            var xlsx = Xamarin.Essentials.HostScreen.LastShareRequest.File.FullPath;
            // the export leaves XAML able to merge a dictionary by Source (as the wizard's styles do)
            _app.Phone.Invoke(() => new ControllerApp.Resources.Styles.WizardStyles());

            Assert.Contains(user.Name, csv.Split('\n').Single(l => l.Contains(cp.Name)));
            Assert.EndsWith(".xlsx", xlsx);
            using var zip = System.IO.Compression.ZipFile.OpenRead(xlsx);
            // Single requires the workbook to hold exactly one worksheet entry.
            var sheet = new StreamReader(zip.Entries.Single(e => e.FullName.StartsWith("xl/worksheets/")).Open()).ReadToEnd();
            Assert.Contains(user.Name, sheet);
            // a cell holds the name as it is: the comma is not quoted as in the CSV
            Assert.Contains($">{cp.Name}<", sheet);
        }

        /// <summary>
        /// Finds presets whose names start with the given text, which also covers the renamed form.
        /// </summary>
        private ReportSettings[] Presets(string name) => _app.Run(async () =>
        {
            await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
            return await context.ReportSettings.Where(r => r.Name.StartsWith(name)).ToArrayAsync();
        });

        /// <summary>The number of the screen's first element whose line holds the text.</summary>
        private static int ItemOf(string screen, string text) => AppFixture.ItemOf(screen, text);

        /// <summary>
        /// Reports, +: a new preset with this name, filtered to the controller (not saved yet).
        /// </summary>
        private void NewPresetFor(string name, ControlPoint cp)
        {
            // Opens the reports page from the menu and starts a new preset; the preset is saved
            // only by the caller's next tap.
            _app.Home();
            _app.Phone.Run("menu");
            _app.Phone.Run("tap 8");
            _app.Phone.WaitFor("[ReportsPage]");
            _app.Phone.Run("tap 1");
            _app.Phone.WaitFor("[ReportSettingsPage]");
            _app.Phone.Run($"type 4 {name}");
            // Opens the controller picker, then picks the row holding this controller's name.
            var picker = _app.Phone.Run("tap 15");
            _app.Phone.Run($"tap {ItemOf(picker, cp.Name)}");
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // Tries up to 300 times at 50 ms, about fifteen seconds, then asserts, so a timeout
            // fails the test instead of continuing.
            for (var i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>
        /// Random card numbers from 1,000,000 to 15,999,999, all below 2^24, so tests rarely share
        /// a card.
        /// </summary>
        private static uint NewCard() => (uint)Random.Shared.Next(1_000_000, 16_000_000);

        /// <summary>
        /// A key user with one card, in the DB and (as a sync leaves it) in the device's user list
        /// under the same remote id.
        /// </summary>
        private KeyUser AddUser(string name, uint card, ControllerDevice.Device device)
        {
            // The remote id is also appended to the name, for example Ann plus 7342 gives Ann7342,
            // which keeps names distinct across tests.
            var remoteId = Random.Shared.Next(5000, 10000);
            var user = new KeyUser
            {
                Name = name + remoteId, Surname = "Test", RemoteId = remoteId,
                Keys = new[] { new UserKey { Number = KeyNumber.Key1, Type = UserKeyType.RFID, Key = card.GetCardBytes(), Representation = card.ToString(), DateIssued = DateTime.Now } }
            };
            _app.Run(async () =>
            {
                await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
                await context.KeyUsers.AddAsync(user);
                await context.CommitAsync();
            });
            // With a device, the same user is added to its list with the card as hex, so its
            // events name this user; a null device skips this.
            device?.Update(s => s.Users.Add(new ControllerDevice.UserRecord { Id = remoteId, Active = true, Key1 = Convert.ToHexString(card.GetCardBytes()) }));
            return user;
        }

        /// <summary>
        /// A controller stand-in of its own, stored the way the wizard's FinishSetup stores one
        /// (its view model mapped to the entity), in Network mode; both go when the test ends.
        /// </summary>
        private (ControllerDevice.Device, ControlPoint) AddController(string name)
        {
            var serial = (uint)Interlocked.Increment(ref _serial);
            // Port 0 lets the device choose a free port, which is read back from device.Port after
            // Start.
            var device = new ControllerDevice.Device(new ControllerDevice.DeviceOptions { Port = 0, SerialNumber = serial, Log = TextWriter.Null });
            device.Start();
            var vm = new ControlPointVm
            {
                Name = name + " " + serial, SerialNumber = serial, ConnectionModeCode = ConnectionMode.Network,
                IpAddress = "127.0.0.1", Port = device.Port, ConnectionIp = "127.0.0.1", ConnectionPort = device.Port
            };
            // Maps the view model to the entity the same way the setup wizard does, instead of
            // building the entity by hand.
            var cp = _app.Resolve<IMapper>().Map<ControlPoint>(vm);
            _app.Run(async () =>
            {
                await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
                await context.ControlPoints.AddAsync(cp);
                await context.CommitAsync();
            });
            // On cleanup, stops the device and deletes the row by id, using a fresh context.
            _cleanup.Add(() =>
            {
                device.Dispose();
                _app.Run(async () =>
                {
                    await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
                    context.ControlPoints.Remove(await context.ControlPoints.FindAsync(cp.Id));
                    await context.CommitAsync();
                });
            });
            return (device, cp);
        }
    }
}
