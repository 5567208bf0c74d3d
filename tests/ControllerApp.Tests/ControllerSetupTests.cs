/*
 * Covers adding a controller through the wizard, listing and searching it, deleting it, changing
 * its network settings and connecting to it directly, and also how the TCP service reports failed
 * logins and status codes. Devices either get a random loopback address on port 2777
 * (StartDevice), or a free port with a stored control point (AddController and Store). Wifi and
 * Gateway rewrite the fixture's Wi-Fi file, which the phone reads, and put it back when disposed.
 * Find and Tap locate screen elements by their "[n] kind: text" lines. Each test removes the
 * control points it stored, since the database and the controller limit are shared across the
 * collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Resources;
using ControllerSubModule.Device;
using ControllerSubModule.Resources;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.ViewModels.ControlPoint;
using Microsoft.EntityFrameworkCore;
using Xamarin.Forms;
using Xunit;

namespace ControllerApp.Tests
{
    /// <summary>
    /// J5 add a controller (wizard), J6 list and status, J7 delete, J8 network settings, J13
    /// direct connection; the LOGIN and status-code rules through ControllerTcpService.
    /// </summary>
    [Collection("app")]
    public class ControllerSetupTests
    {
        /// <summary>
        /// One generator shared by all tests. The fixture's assembly attribute turns off test
        /// parallelization, so the tests never use it at the same time.
        /// </summary>
        private static readonly Random Rnd = new Random();
        private readonly AppFixture _app;

        public ControllerSetupTests(AppFixture app) => _app = app;

        /// <summary>
        /// A controller stand-in of its own: serial 100001 by default (its access point LR-100001
        /// is in the fixture's Wi-Fi file), on the code's default port 2777 at a loopback address
        /// of its own, so the app's IP-in-use check meets no other test's controller.
        /// </summary>
        private static ControllerDevice.Device StartDevice(out string ip, uint serial = 100001)
        {
            // Picks 127.0.x.y with x in 1..254 and y in 2..254. A SocketException from Start is
            // retried while attempt < 5. That allows six tries in all, and the sixth failure
            // propagates.
            for (var attempt = 0; ; attempt++)
            {
                ip = $"127.0.{Rnd.Next(1, 255)}.{Rnd.Next(2, 255)}";
                var device = new ControllerDevice.Device(new ControllerDevice.DeviceOptions
                {
                    Address = ip, Port = 2777, SerialNumber = serial, Log = TextWriter.Null
                });
                try
                {
                    device.Start();
                    return device;
                }
                catch (SocketException) when (attempt < 5)
                {
                    device.Dispose();
                }
            }
        }

        /// <summary>The Wi-Fi file changed for a while.</summary>
        private IDisposable Wifi(Func<string, string> change)
        {
            // The whole file is kept and written back on dispose. Nested uses therefore restore in
            // reverse order, each to the text it found.
            var original = File.ReadAllText(_app.WifiFile);
            File.WriteAllText(_app.WifiFile, change(original));
            return new Restore(() => File.WriteAllText(_app.WifiFile, original));
        }

        /// <summary>The Wi-Fi radio's gateway (where a directly joined controller is) for a while.</summary>
        private IDisposable Gateway(string ip) => Wifi(s => s.Replace("\"Gateway\":\"127.0.0.1\"", $"\"Gateway\":\"{ip}\""));

        private sealed class Restore : IDisposable
        {
            private readonly Action _action;
            public Restore(Action action) => _action = action;
            public void Dispose() => _action();
        }

        /// <summary>The number of the first element on the screen whose line starts so ("button: Next").</summary>
        private int Find(string line)
        {
            // Matches "[n] " followed by the text anywhere in the screen and takes the first
            // match. "[7] button: Next" gives 7. Find("entry:") returns the first entry on the
            // page.
            var match = Regex.Match(_app.Phone.Screen(), @"\[(\d+)\] " + Regex.Escape(line));
            Assert.True(match.Success, $"'{line}' is not on the screen:\n{_app.Phone.Screen()}");
            return int.Parse(match.Groups[1].Value);
        }

        private string Tap(string line) => _app.Phone.Run($"tap {Find(line)}");

        private void AnswerAll(string answer)
        {
            while (_app.Phone.HasQuestion) _app.Phone.Run("answer " + answer);
        }


        /// <summary>
        /// A device of its own on a free loopback port, stored as the wizard stores a controller
        /// in Network mode.
        /// </summary>
        private (ControllerDevice.Device device, string name) AddController(string prefix, string ip = null)
        {
            // The random suffix keeps names apart in the shared database. The serial is drawn from
            // 200000..299999.
            var name = prefix + Rnd.Next(100000);
            var device = new ControllerDevice.Device(new ControllerDevice.DeviceOptions { Port = 0, SerialNumber = (uint)Rnd.Next(200000, 300000), Log = TextWriter.Null });
            device.Start();
            // ip is optional. J8 passes one so the stored controller occupies that address.
            Store(new ControlPointVm
            {
                Name = name, SerialNumber = device.SerialNumber, ConnectionModeCode = Entities.ConnectionMode.Network,
                Port = device.Port, ConnectionIp = "127.0.0.1", ConnectionPort = device.Port, Device = DeviceType.LRM2CRS,
                ApSSID = device.State.ApSsid, IpAddress = ip
            });
            return (device, name);
        }

        private void Store(ControlPointVm vm)
        {
            var entity = _app.Resolve<AutoMapper.IMapper>().Map<Entities.ControlPoint>(vm);
            _app.Run(async () =>
            {
                await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
                await context.ControlPoints.AddAsync(entity);
                await context.CommitAsync();
            });
        }

        /// <summary>The controllers a test stored leave the DB again (the controller limit is shared).</summary>
        private void Remove(params string[] names) => _app.Run(async () =>
        {
            await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
            // Deletes every row whose name is among the given names, several at once.
            context.ControlPoints.RemoveRange(context.ControlPoints.Where(c => names.Contains(c.Name)));
            await context.CommitAsync();
        });

        /// <summary>Control points, searched for the name.</summary>
        private string OpenList(string name)
        {
            _app.Home();
            _app.Phone.Run("tap 1");
            _app.Phone.WaitFor("[ControlPointsPage]");
            // Types the name into the list's search box and waits until its row shows.
            _app.Phone.Run($"type {Find("search:")} {name}");
            return _app.Phone.WaitFor("tap: " + name);
        }

        /// <summary>
        /// Assumes the control points list is the current page of the flyout's navigation detail.
        /// </summary>
        private ControlPointsPageViewModel ListVm() => _app.Phone.Invoke(() =>
            (ControlPointsPageViewModel)((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage.BindingContext);

        private static void Until(Func<bool> condition, string what)
        {
            // Unlike a plain poll, this fails the test with "timed out: " and the description
            // after 20 s.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "timed out: " + what);
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The wizard (J5): the access point's QR text, Network mode, HomeNet for the device to
        /// join (first with a wrong password, which the device cannot join, when asked), the
        /// device's IP; gives the finish page.
        /// </summary>
        private string AddThroughWizard(string name, string ap, string ip, bool wrongPasswordFirst = false)
        {
            _app.Home();
            _app.Phone.Run("tap 1");
            _app.Phone.WaitFor("[ControlPointsPage]");
            // The add button may first open the sign-up page, which is skipped.
            if (Tap("toolbar: ic_add_white.png").Contains("[WizardSignUpPage]")) Tap("button: Skip");
            _app.Phone.WaitFor("[WizardPage1]");
            _app.Phone.Run($"type {Find("entry:")} {name}");
            Tap("button: QR Scan");
            // Answers the scanner with Wi-Fi QR text that carries only the access point's SSID.
            _app.Phone.Run($"answer WIFI:S:{ap};;");
            _app.Phone.WaitFor("[WizardPage2]");
            _app.Phone.Run($"toggle {Find("check: off")}");   // network mode
            Tap("button: Next");
            _app.Phone.WaitFor("[WizardWiFiDirectPage]");
            Tap("row: HomeNet");
            // The device cannot join HomeNet with this password, so the app reports the failure
            // and stays on the Wi-Fi page for a second try.
            if (wrongPasswordFirst)
            {
                _app.Phone.Run($"type {Find("entry (password):")} wrong123");
                Tap("button: Next");
                Assert.Contains("[WizardWiFiDirectPage]", _app.Phone.WaitFor(AppResource.ControllerFailedConnectToWiFi));
            }
            _app.Phone.Run($"type {Find("entry (password):")} secret123");
            Tap("button: Next");
            _app.Phone.WaitFor("[WizardPage3]");
            // Any alerts raised on page 3 are acknowledged before the IP is typed.
            AnswerAll("OK");
            _app.Phone.Run($"type {Find("entry:")} {ip}");
            Tap("button: Next");
            return _app.Phone.WaitFor("[WizardFinishPage]");
        }

        [Fact]
        public async Task J5_Wizard_QrScan_NetworkMode_RefusesAWrongNetworkPassword_ConfiguresTheDevice_AndSavesTheController()
        {
            using var device = StartDevice(out var ip);
            // The device is given colours, a relay delay of 75 and a clock far off. The asserts
            // then show which values the wizard overwrites (the colour and the clock) and which it
            // reads into the saved controller (the relay delay).
            device.Update(s => { s.Settings.Red = 1; s.Settings.Green = 2; s.Settings.Blue = 3; s.Settings.RelayDelaySeconds = 75; s.ClockOffsetSeconds = 100000; });
            var name = "Hall" + Rnd.Next(100000);
            string screen;
            using (Gateway(ip))
                screen = AddThroughWizard(name, "LR-100001", ip, wrongPasswordFirst: true);

            Assert.Contains(name, screen);
            var state = device.State;
            // Configuring the device leaves two encryption keys and an access point password on
            // it.
            Assert.Equal(2, state.EncryptionKeys.Count);
            Assert.False(string.IsNullOrEmpty(state.ApPassword));
            Assert.Equal((100, 149, 237), ((int)state.Settings.Red, (int)state.Settings.Green, (int)state.Settings.Blue));
            Assert.InRange(state.ClockOffsetSeconds, -120, 120);
            Assert.Equal(("HomeNet", "secret123", ip, 2777), (state.StationSsid, state.StationPassword, state.Network.Ip, state.Network.Port));
            await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
            var saved = await context.ControlPoints.SingleAsync(c => c.Name == name);
            Assert.Equal((ip, state.ApPassword, 75), (saved.IpAddress, saved.ApPassword, saved.RelayDelayTime));
            // Leaves the finish page before removing the controller, so the next test starts from
            // the usual pages.
            Tap("button: Finish");
            Remove(name);
        }
    
        [Fact]
        public void J6_TwoControllersAddedThroughTheWizard_SearchFindsBoth_RefreshShowsEachOnesState_AndATapOpensItsTabs()
        {
            using var deviceA = StartDevice(out var ipA);
            using var deviceB = StartDevice(out var ipB, 100002);
            var prefix = "List" + Rnd.Next(100000);
            var (nameA, nameB) = (prefix + "A", prefix + "B");
            // Each access point's own gateway: where the phone reaches the device while joined to it.
            using (Wifi(s => s.Replace("{\"Ssid\":\"LR-100001\",", $"{{\"Ssid\":\"LR-100002\",\"Gateway\":\"{ipB}\"}},{{\"Ssid\":\"LR-100001\",\"Gateway\":\"{ipA}\",")))
            {
                AddThroughWizard(nameA, "LR-100001", ipA);
                Tap("button: Finish");
                AddThroughWizard(nameB, "LR-100002", ipB);
                Tap("button: Finish");
            }
            Assert.Equal((ipA, ipB), (deviceA.State.Network.Ip, deviceB.State.Network.Ip));
            _app.Run(async () =>
            {
                await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
                (await context.ControlPoints.SingleAsync(c => c.Name == nameA)).Location = new Entities.Location { Name = "Lobby" + Rnd.Next(100000) };
                await context.CommitAsync();
            });

            OpenList(prefix);   // A is found by its own name, though it has a location
            ControlPointVm Row(string name) => ListVm().Items.Single(c => c.Name == name);
            // The icon is the image line right after the row's tap line on the screen.
            string Icon(string name) => Regex.Match(_app.Phone.Screen(), $@"tap: {name}[^\n]*\n\s*image: (\S+)").Groups[1].Value;
            Until(() => Row(nameA).ConnectionState == ConnectionState.Network && Row(nameB).ConnectionState == ConnectionState.Network, "both online after the ping");
            Assert.Equal(("ic_wifi_online.png", "ic_wifi_online.png"), (Icon(nameA), Icon(nameB)));

            Tap("tap: " + nameA);
            var screen = _app.Phone.WaitFor("[CpNetworkPage]");
            Assert.Contains("tab: CpMainPage", screen);
            Assert.Contains("label: Connected", screen);

            // Stopping B lets the refresh show one controller offline with an error while A stays
            // online.
            deviceB.Dispose();
            OpenList(prefix);
            Tap("refresh:");
            Until(() => Row(nameB).ConnectionState == ConnectionState.Offline && Row(nameB).Error != null, "B offline after the refresh");
            Assert.Equal(ConnectionState.Network, Row(nameA).ConnectionState);
            Assert.Equal(("ic_wifi_online.png", "ic_wifi_offline.png"), (Icon(nameA), Icon(nameB)));
            Remove(nameA, nameB);
        }

        [Fact]
        public async Task J7_Delete_ResetsTheDeviceToFactory_AndRemovesTheController()
        {
            var (device, name) = AddController("Del");
            using var _ = device;
            // A key is set so the factory reset can be seen as the key list emptying.
            device.Update(s => s.EncryptionKeys[0] = new string('A', 64));
            OpenList(name);

            // The row's Remove button is numbered one before the row's text.
            _app.Phone.Run($"tap {Find("tap: " + name) - 1}");   // the row's Remove button, before its text
            _app.Phone.WaitFor("[InfoActionPopup]");
            Tap("button: Delete");
            _app.Phone.WaitFor("? alert:");
            _app.Phone.Run("answer OK");

            Until(() => device.State.EncryptionKeys.Count == 0, "factory reset");
            await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
            // Any runs a new query on each poll, so the deletion made elsewhere is seen.
            Until(() => !context.ControlPoints.Any(c => c.Name == name), "removed from the DB");
        }
    
        [Fact]
        public async Task J8_NetworkSettings_RefuseAnAddressInUse_AndSubmitSendsTheNewAddress()
        {
            // A random 127.0.x. prefix. taken comes from .2–.99 and fresh from .100–.254, so the
            // two never match and neither is .1, which the device uses for itself.
            var net = $"127.0.{Rnd.Next(1, 255)}.";
            var (taken, fresh) = (net + Rnd.Next(2, 100), net + Rnd.Next(100, 255));
            // Only the stored address matters for the in-use check, so this device is stopped at
            // once.
            var (other, takenName) = AddController("Taken", taken);
            other.Dispose();
            var (device, name) = AddController("Net");
            using var _ = device;
            device.Update(s => { s.Network.Ip = net + "1"; s.Network.Gate = net + "1"; });   // a fixed address, not DHCP
            OpenList(name);
            Tap("tap: " + name);
            _app.Phone.WaitFor("[CpNetworkPage]");
            var vm = _app.Phone.Invoke(() => (CpNetworkPageViewModel)((TabbedPage)((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage).CurrentPage.BindingContext);

            // Three tries in order: a three-part address fails validation, the taken one is
            // refused as in use, and the fresh one is sent.
            _app.Phone.Invoke(() => { vm.IpAddress = "127.0.0"; vm.SubmitCommand.Execute(); });
            _app.Phone.WaitFor(ValidationResource.IPAddressValidationMsg);
            _app.Phone.Invoke(() => { vm.IpAddress = taken; vm.SubmitCommand.Execute(); });
            _app.Phone.WaitFor(AppResource.IP_already_exist);
            _app.Phone.Invoke(() => { vm.IpAddress = fresh; vm.SubmitCommand.Execute(); });

            Until(() => device.State.Network.Ip == fresh, "the new address at the device");
            await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
            // AsNoTracking makes each poll read the row from the database. Otherwise EF would hand
            // back the already tracked instance with its old address.
            Until(() => context.ControlPoints.AsNoTracking().Single(c => c.Name == name).IpAddress == fresh, "the new address in the DB");
            Remove(name, takenName);
        }

        [Fact]
        public async Task LoginWithAWrongPassword_AndAFailedStatus_AreRefusedWithTheirMessages()
        {
            // CardReadTimeout of 200 ms makes GetCardNumber fail quickly when no card is
            // presented.
            using var device = new ControllerDevice.Device(new ControllerDevice.DeviceOptions
            {
                Port = 0, Password = "right", CardReadTimeout = TimeSpan.FromMilliseconds(200), Log = TextWriter.Null
            });
            device.Start();
            var tcp = _app.Resolve<IControllerTcpService>();
            ControllerPacket Packet(string password) => new ControllerPacket("127.0.0.1", device.Port, password, device.SerialNumber, false, 0);

            var wrong = await Assert.ThrowsAsync<ControllerException>(() => tcp.GetControllerSettings(Packet("wrong")));
            var noCard = await Assert.ThrowsAsync<ControllerException>(() => tcp.GetCardNumber(Packet("right"), default));

            // Both failures carry error code 1 and are told apart only by their messages. A later
            // call with the right password still gets the settings.
            Assert.Equal((1, AppResource.LoginFailed), (wrong.ErrorCode, wrong.Message));
            Assert.Equal((1, ErrorResource.CardNotFoundOrDamaged), (noCard.ErrorCode, noCard.Message));
            Assert.NotNull(await tcp.GetControllerSettings(Packet("right")));
        }
    
        [Fact]
        public void J13_DirectConnection_JoinsTheControllersAccessPoint_CopiesItsPassword_AndOpensItsSettings()
        {
            using var device = StartDevice(out var ip);
            var name = "Direct" + Rnd.Next(100000);
            Store(new ControlPointVm
            {
                Name = name, SerialNumber = device.SerialNumber, ConnectionModeCode = Entities.ConnectionMode.Network, Port = 2777,
                ConnectionIp = ip, ConnectionPort = 2777, Device = DeviceType.LRM2CRS, ApSSID = "LR-100001", ApPassword = "ap" + name
            });
            var location = Path.Combine(_app.DataDir, "location.json");   // the phone's location services on
            File.WriteAllText(location, "{\"Latitude\": 55.75, \"Longitude\": 37.62}");
            using (new Restore(() => File.Delete(location)))
            using (Gateway(ip))
            {
                _app.Home();
                _app.Phone.Run("menu");
                _app.Phone.Run("tap 9");
                _app.Phone.WaitFor("[ManualControlPage]");
                Tap("tab: Direct Wi-Fi connection");
                _app.Phone.WaitFor("[DirectConnectionPage]");
                _app.Phone.Run($"pick {Find("picker: Control point")} {name}");
                Tap("button: Connect");
                Assert.Contains("label: Direct Online", _app.Phone.WaitFor("button: Disconnect"));
                // The image button copies the access point password, which shows up in the host's
                // clipboard record.
                Tap("image button:");
                Assert.Equal("ap" + name, Xamarin.Essentials.HostScreen.LastClipboardText);
                Tap("tap: Device settings");
                Assert.Contains("tab: CpMainPage", _app.Phone.WaitFor("[CpNetworkPage]"));

                // A save over the direct link ends the temporary direct mode.
                var vm = _app.Phone.Invoke(() => (CpNetworkPageViewModel)((TabbedPage)((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage).CurrentPage.BindingContext);
                _app.Phone.Invoke(() => { vm.DhcpMode = false; vm.IpAddress = ip; vm.GateIp = ip.Substring(0, ip.LastIndexOf('.')) + ".1"; vm.SubmitCommand.Execute(); });
                _app.Phone.WaitFor(AppResource.DataSaved);
                // The test waits for the save to finish before checking that temporary direct mode
                // has ended.
                Until(() => _app.Phone.Invoke(() => !vm.IsBusy), "the save ended");
                Assert.False(_app.Phone.Invoke(() => vm.ControlPoint.IsTemporaryDirect));
            }
            Remove(name);
        }
    }
}
