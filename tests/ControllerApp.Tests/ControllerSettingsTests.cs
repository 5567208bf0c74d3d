using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.ViewModels.ControlPoint;
using Xunit;

namespace ControllerApp.Tests
{
    /// <summary>
    /// J9 main settings, J10 indication and reader, J11 info and maintenance, J12 manual control,
    /// J28 monitor settings, J33 card protection: each against a device of its own.
    /// </summary>
    [Collection("app")]
    public class ControllerSettingsTests
    {
        private readonly AppFixture _app;

        public ControllerSettingsTests(AppFixture app) => _app = app;

        /// <summary>
        /// A device on a free port, stored as the wizard's FinishSetup stores a controller in
        /// Network mode (its view model mapped to the entity).
        /// </summary>
        private (ControllerDevice.Device device, int id) AddController(string name)
        {
            // The serial comes from the name's hash: 300000 + |hash % 99999|, so it lies in
            // 300000..399998. If hash % 99999 is -1234, the serial is 301234. Taking the remainder
            // before Math.Abs keeps the value far from int.MinValue. string.GetHashCode differs
            // between .NET processes, so the serial only holds for one run.
            var serial = (uint)(300000 + Math.Abs(name.GetHashCode() % 99999));
            // Port 0 lets the device take a free port. device.Port is only read after Start, so
            // Start has to come before the mapping.
            var device = new ControllerDevice.Device(new ControllerDevice.DeviceOptions
            {
                Port = 0, SerialNumber = serial, Log = TextWriter.Null
            });
            device.Start();
            // The view model goes through the app's IMapper so the entity has the same fields as
            // one the wizard stores. Both IpAddress and ConnectionIp point at the loopback device.
            var entity = _app.Resolve<IMapper>().Map<ControlPoint>(new ControlPointVm
            {
                Name = name, SerialNumber = serial, ConnectionModeCode = ConnectionMode.Network, Device = DeviceType.LRM2CRS,
                IpAddress = "127.0.0.1", Port = device.Port, ConnectionIp = "127.0.0.1", ConnectionPort = device.Port,
            });
            // Runs on the UI thread with a context of its own that is disposed after the commit.
            // entity.Id is only read once Run has returned.
            _app.Run(async () =>
            {
                await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
                await context.ControlPoints.AddAsync(entity);
                await context.CommitAsync();
            });
            return (device, entity.Id);
        }

        /// <summary>
        /// A fresh context per call reads the row from the database rather than from an earlier
        /// tracked instance. FindAsync gives null once the row is gone, which J11 relies on.
        /// </summary>
        private ControlPoint Stored(int id) => _app.Run(async () =>
        {
            await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
            return await context.ControlPoints.FindAsync(id);
        });

        /// <summary>Control points, then the controller's row (selected as its tap does): its tabs.</summary>
        private string OpenController(string name)
        {
            _app.Home();
            _app.Phone.Run("tap 1");
            _app.Phone.WaitFor(name);
            _app.Phone.Invoke(() =>
            {
                var main = (Xamarin.Forms.FlyoutPage)Xamarin.Forms.Application.Current.MainPage;
                var list = (ControlPointsPageViewModel)((Xamarin.Forms.NavigationPage)main.Detail).CurrentPage.BindingContext;
                // The row is selected on the view model, as its tap does, instead of being tapped
                // by element number.
                list.SelectedItem = list.Items.First(c => c.Name == name);
            });
            return _app.Phone.WaitFor("[CpNetworkPage]");
        }

        /// <summary>Taps the first element whose line has the text.</summary>
        private string Tap(string text, string verb = "tap", string value = null)
        {
            // Takes the first line of the screen dump that contains the text and reads the number
            // in its leading brackets. "  [12] toolbar: Submit" gives "tap 12", and with a value
            // "type 12 2". First throws when no line matches. The command's output is returned so
            // callers can assert on toasts and questions.
            var line = _app.Phone.Run("screen").Split('\n').First(l => l.Contains(text));
            var number = line.Trim().TrimStart('[').Split(']')[0];
            return _app.Phone.Run($"{verb} {number}{(value == null ? "" : " " + value)}");
        }

        private static void Until(Func<bool> condition)
        {
            // Polls up to 100 times at 100 ms, about 10 s. On timeout it returns quietly, so the
            // assertion that follows reports the failure.
            for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
        }

        [Fact]
        public void J9_MainSettings_SubmitSendsModesRelayAndLock_AndStoresThem()
        {
            var (device, id) = AddController("J9 main door");
            using var _ = device;
            // The database and the device start with soft anti-passback and reversed byte order.
            // The asserts after Submit then show that the main tab sends these two flags back
            // unchanged.
            _app.Run(async () =>
            {
                await using var context = _app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
                var cp = await context.ControlPoints.FindAsync(id);
                (cp.AntiPassBackMode, cp.RevertedByteOrder) = (APBMode.Soft, true);   // as the Extended tab (J10) leaves them
                await context.CommitAsync();
            });
            device.Update(s => (s.Settings.Antipassback, s.Settings.ReversedByteOrder) = (true, true));
            OpenController("J9 main door");
            Tap("tab: CpMainPage");

            // Order matters: each picker row or choice is confirmed with the toolbar OK before the
            // next button is tapped.
            Tap("button: One Direction");
            Tap("row: Two Direction");
            Tap("toolbar: ic_action_ok");
            Tap("button: Momentary Mode");
            Assert.Contains("entry: 0.5", Tap("row: Impulse mode"));   // the impulse default
            Tap("entry: ", "type", "2");
            Tap("toolbar: ic_action_ok");
            Tap("button: Lock");
            Tap("tap: Normal Closed Lock");
            Tap("toolbar: ic_action_ok");
            // The entry showing 3 is the relay delay, typed over with 7.
            Tap("entry: 3", "type", "7");
            Tap("entry: J9 main door", "type", "J9 side door");
            var screen = Tap("toolbar: Submit");

            Assert.Contains("[toast] Data successfully changed", screen);
            var settings = device.State.Settings;
            // The device gets the impulse in milliseconds: 2 s typed becomes 2000. After Normal
            // Closed Lock, LockMode reads true at the device but false in the stored entity.
            Assert.Equal((1, 1, 2000, 7, true), (settings.WorkMode, settings.RelayMode, settings.RelayImpulseMs, settings.RelayDelaySeconds, settings.LockMode));
            Assert.Equal((true, true), (settings.Antipassback, settings.ReversedByteOrder));
            var stored = Stored(id);
            Assert.Equal((WorkMode.TwoDirection, RelayMode.ImpulseMode, 2d, 7, false, "J9 side door"),
                (stored.WorkModeCode, stored.RelayModeCode, stored.RelayImpulseTime, stored.RelayDelayTime, stored.LockMode, stored.Name));
        }

        [Fact]
        public void TemporaryDirectMode_EnteredTwice_ResetsToTheSavedMode()
        {
            // Entering temporary direct mode twice must not overwrite the saved mode, so the reset
            // still gives Network.
            var cp = new ControlPointVm { ConnectionModeCode = ConnectionMode.Network };
            cp.EnableTemporaryDirectMode();
            cp.EnableTemporaryDirectMode();   // a failed save, then the next one
            cp.ResetTemporaryDirect();
            Assert.Equal(ConnectionMode.Network, cp.ConnectionModeCode);
        }

        [Fact]
        public void J10_LedColourPicked_ReachesTheDevice_AndSaveSendsReaderApbAndBrightness()
        {
            var (device, id) = AddController("J10 led door");
            using var _ = device;
            OpenController("J10 led door");
            Tap("tab: CpExtendedPage");

            // Tapping LED color leaves an open colour-picker question, which the next answer
            // command fills in.
            Assert.Contains("? colour picker", Tap("tap: LED color"));
            _app.Phone.Run("answer #FF8000");
            // The picked colour is sent to the device before Save, so the test waits for it to
            // arrive.
            Until(() => device.State.Settings.Red == 255);
            Tap("tap: External reader");
            Tap("row: Wiegand 26");
            Tap("tap: Anti-passback mode");
            Tap("row: Soft Antipassback");
            Tap("slider:", "pick", "40");
            var screen = Tap("toolbar: Save");

            Assert.Contains("[toast] Data successfully changed", screen);
            var state = device.State;
            // #FF8000 splits into FF=255, 80=128 and 00=0.
            Assert.Equal((255, 128, 0), (state.Settings.Red, state.Settings.Green, state.Settings.Blue));
            // Wiegand 26 arrives as AccessMode 1, the slider's 40 as ColorLevel, and Soft
            // anti-passback as Antipassback true with ApbMode 1.
            Assert.Equal((1, 40, true, 1), (state.Settings.AccessMode, state.Settings.ColorLevel, state.Settings.Antipassback, state.ApbMode));
            var stored = Stored(id);
            Assert.Equal(("#FF8000", AccessMode.Wiegand26, APBMode.Soft), (stored.HexColor, stored.AccessModeCode, stored.AntiPassBackMode));
        }

        [Fact]
        public void J11_Info_SetsClockAndNtp_Restarts_AndFactoryResetLeavesTheDatabase()
        {
            var (device, id) = AddController("J11 info door");
            using var _ = device;
            // The device clock starts three days (-259200 s) behind, so "Set from phone" has a
            // visible effect.
            device.Update(s => s.ClockOffsetSeconds = -3 * 86400);
            OpenController("J11 info door");
            Tap("tab: CpMainPage");
            Tap("button: Info");
            _app.Phone.WaitFor("[CpInfoPage]");

            Tap("switch: off", "toggle");
            Tap("button: ...");
            _app.Phone.Run("answer 2");
            // The interval entry still reads 0, which is refused with the WrongInterval toast
            // before 6 is typed.
            Assert.Contains("[toast] " + ControllerApp.Resources.ValidationResource.WrongInterval, Tap("button: Set from phone"));   // interval 0
            Tap("entry: 0", "type", "6");
            Tap("button: Set from phone");
            var state = device.State;
            Assert.Equal(("ntp.xtom.com", 6), (state.NtpHost, (int)state.NtpInterval));
            // After "Set from phone" the device's offset must be within a minute of the phone's
            // clock.
            Assert.InRange(state.ClockOffsetSeconds, -60, 60);
            Assert.Equal("ntp.xtom.com", Stored(id).NtpServer);
            // a zone west of Greenwich reads back negative
            device.Update(s => s.Gmt = -5);
            var tcp = _app.Resolve<ControllerApp.Interfaces.IControllerTcpService>();
            // Reads the time straight through the TCP service to check that a negative Gmt comes
            // back signed.
            Assert.Equal(-5, _app.Run(() => tcp.GetControllerTime(new ControllerSubModule.Device.ControllerPacket("127.0.0.1", device.Port, null, device.SerialNumber, false, 0))).Gmt);

            Assert.Contains("[toast] Device restart initiated", Tap("button: Restart device"));

            // A user record is added so the reset can be seen to clear the users.
            device.Update(s => s.Users.Add(new ControllerDevice.UserRecord { Id = 5, Active = true, Key1 = "0001E2400000" }));
            Assert.Contains("? alert: Confirm action", Tap("button: Reset"));
            var screen = _app.Phone.Run("answer OK");

            Assert.Contains("[toast] Device reset successfully", screen);
            Assert.Empty(device.State.Users);
            // After the reset the control point's row is gone from the database.
            Assert.Null(Stored(id));
        }

        [Fact]
        public void J12_ManualControl_ReadsTheState_OpensOnce_AndSetsFreePassage()
        {
            var (device, _) = AddController("J12 manual door");
            using var d = device;
            // RelayMode starts at 2, so reaching 1 shows the switches were sent.
            device.Update(s => s.RelayMode = 2);
            _app.Home();
            _app.Phone.Run("menu");
            _app.Phone.Run("tap 9");
            _app.Phone.WaitFor("[ManualControlPage]");

            Tap("picker: Control point", "pick", "J12 manual door");
            // Once the state has been read, element 10 is a switch that shows on.
            Assert.Contains("[10] switch: on", _app.Phone.WaitFor("Network Online"));
            Tap("switch: on", "toggle");
            Tap("tap: Open Once");
            Tap("switch: off", "toggle");
            Tap("switch: off", "toggle");

            // The switch changes reach the device asynchronously, so the test polls before
            // asserting.
            Until(() => device.State.RelayMode == 1);
            Assert.Equal(1, device.State.RelayMode);
            Assert.Contains(device.State.Events, e => e.Type == ControllerDevice.EventTypes.OneEntryByApp);
        }

        [Fact]
        public void J28_MonitorSettings_SavesSourcesAndPickedColours_ACancelledPickKeepsTheColour()
        {
            var (device, id) = AddController("J28 monitor door");
            using var _ = device;
            var settings = _app.Resolve<IAppSettingsService>();
            // The colour before the test, with a default settings object when none was saved, so
            // the cancelled pick can be compared to it.
            var before = (settings.OnlineEventsSettings ?? new OnlineEventsSettings()).KeyUserEventsColor;
            // The culture is changed through Run so it is set on the UI thread. The finally block
            // sets it back because the settings service is shared by later tests.
            _app.Run(() => Task.FromResult(settings.CurrentCulture = new CultureInfo("ru")));
            try
            {
                _app.Home();
                _app.Phone.Run("menu");
                _app.Phone.Run("tap 7");
                _app.Phone.WaitFor("[OnlineEventsMonitorPage]");
                _app.Phone.Run("tap 1");
                _app.Phone.WaitFor("[OnlineEventsSettingsPage]");

                Tap("tap: Control point");
                Tap("row: J28 monitor door");
                Tap("picker:", "pick", "0.5");
                Tap("switch: off", "toggle");
                Assert.Contains("? colour picker", Tap("tap: System events"));
                _app.Phone.Run("answer #112233");
                Tap("tap: Key user events");
                // Cancelling the second picker must leave the key-user colour as it was.
                _app.Phone.Run("answer cancel");
                Tap("Not Set");

                var saved = settings.OnlineEventsSettings;
                Assert.Equal((id, 0.5, true), (saved.FirstControlPointId, saved.PhotoDelay, saved.PhotoPreviewEnabled));
                Assert.Equal(Xamarin.Forms.Color.FromHex("#112233"), saved.SystemEventsColor);
                Assert.Equal(before, saved.KeyUserEventsColor);
            }
            finally
            {
                _app.Run(() => Task.FromResult(settings.CurrentCulture = new CultureInfo("en")));
            }
        }

        [Fact]
        public void J33_CardProtectionSwitch_IsSentToTheControllers_AndHasItsHelp()
        {
            var (device, _) = AddController("J33 protected door");
            using var d = device;
            _app.Home();
            _app.Phone.Run("menu");
            _app.Phone.Run("tap 10");
            _app.Phone.WaitFor("[RootSettingsPage]");
            try
            {
                Tap("switch: off", "toggle");
                // Controllers of other tests that are gone are named first: go on without them.
                Until(() => _app.Phone.HasQuestion || device.State.MasterCardProtection);
                if (_app.Phone.HasQuestion) _app.Phone.Run("answer Continue");
                Until(() => device.State.MasterCardProtection);
                Assert.True(device.State.MasterCardProtection);
                Assert.True(_app.Resolve<IAppSettingsService>().CardProtection);
                Assert.Contains("RFID", Tap("image button: ic_help"));
                _app.Phone.Run("back");
            }
            finally
            {
                // Card protection is a shared app setting, so it is switched off again whatever
                // the outcome.
                _app.Resolve<IAppSettingsService>().CardProtection = false;
            }
        }
    }
}
