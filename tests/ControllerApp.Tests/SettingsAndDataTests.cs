/*
 * End-to-end tests for the settings area: the about popup, format and language settings, database
 * backup and restore, CSV and xlsx import and export, log sending, joining a controller by QR
 * scan, and the Android renderers. Screens are driven through the fixture's phone. Platform side
 * effects such as share, email, launcher and toast show up as lines in the phone's Log, and Notice
 * polls that Log for them. Changes to culture or formats are undone in finally or right after the
 * step, because the collection shares one app. Mail goes to TinySmtp, a loopback server that
 * records the whole SMTP exchange.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Controller;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Services.SqLite;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.EntityFrameworkCore;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Xlsx = DocumentFormat.OpenXml.Spreadsheet;

namespace ControllerApp.Tests
{
    /// <summary>
    /// J4 about, J32 general settings, J35 backup and restore, J37 import/export, J38 send logs,
    /// J40 the platform's effects and renderers, J41 the QR scan.
    /// </summary>
    [Collection("app")]
    public class SettingsAndDataTests
    {
        /// <summary>
        /// Fixture shared by every test in the "app" collection.
        /// </summary>
        private readonly AppFixture _app;

        public SettingsAndDataTests(AppFixture app) => _app = app;

        [Fact]
        public void J4_AboutPopup_ShowsVersionLinksAndSupportMail_AndTheMailLinkComposes()
        {
            _app.Home();
            _app.Phone.Run("menu");
            // Menu row 11 opens the about popup, and its screen text is checked directly.
            var about = _app.Phone.Run("tap 11");

            Assert.Contains($"v{AppInfo.VersionString} ({AppInfo.BuildString})", about);
            Assert.Contains("http://www.vendor.example", about);
            Assert.Contains("http://p2p.vendor.example", about);
            // The mail address is one span inside a label, so the test fires that span's tap
            // recognizer itself, then waits for the email notice.
            Notice("[email]", () => _app.Phone.Invoke(() =>
            {
                var label = (Label)_app.Phone.Items.First(i => i.Text.Contains("sales@vendor.example")).Element;
                var span = label.FormattedText.Spans.Single(s => s.Text == "sales@vendor.example");
                ((TapGestureRecognizer)span.GestureRecognizers[0]).SendTapped(label);
            }));
            // The host records the last composed email, so its recipients can be checked.
            Assert.Equal(new[] { "sales@vendor.example" }, HostScreen.LastEmail.To);
            _app.Phone.Run("back");
        }

        [Fact]
        public void J32_GeneralSettings_Language_TimeFormat_DateFormat()
        {
            var settings = _app.Resolve<IAppSettingsService>();
            try
            {
                OpenSettings();
                // Pickers are found by their current value, so this test depends on English, 24H
                // and dd.MM.yyyy being set when it starts.
                _app.Phone.Run($"pick {Find("picker:  = 24H")} 12H");
                _app.Phone.Run($"pick {Find("picker:  = dd.MM.yyyy")} MM/dd/yyyy");
                // Choosing 12H stores the "hh:mm" pattern.
                Assert.Equal("hh:mm", settings.TimeFormat);
                Assert.Equal("MM/dd/yyyy", settings.DateFormat);

                // Switching the language changes the picker's shown value, the settings culture
                // and the culture used for resource lookups.
                var russian = _app.Phone.Run($"pick {Find("picker:  = English")} Русский");
                Assert.Contains("= Русский", russian);
                Assert.Equal("ru", settings.CurrentCulture.TwoLetterISOLanguageName);
                Assert.StartsWith("Email обязательный", ControllerApp.Resources.ValidationResource.EmailReq);
            }
            finally
            {
                // Resets to the values the pickers were found under, so later tests see the same
                // starting screen.
                _app.Run(() =>
                {
                    settings.CurrentCulture = new System.Globalization.CultureInfo("en");
                    settings.TimeFormat = "HH:mm";
                    settings.DateFormat = "dd.MM.yyyy";
                    return Task.CompletedTask;
                });
                _app.Home();
            }
        }

        [Fact]
        public async Task J35_BackUpTheDatabase_ShareIt_AndRestoreFromThePickedFile()
        {
            OpenDatabaseMaintain();
            // Backup shares a .db3 file, and its path is taken from the share notice.
            var shared = Notice("[share]", () => Tap("tap: Backup"));
            var path = Regex.Match(shared, @"\[share\] file: (\S+\.db3)").Groups[1].Value;
            Assert.True(File.Exists(path), shared);
            // The marker row is added after the backup, so a successful restore must remove it.
            var marker = "j35-" + Guid.NewGuid().ToString("N");
            await using (var context = Db())
            {
                await context.Locations.AddAsync(new ControllerApp.Entities.Location { Name = marker });
                await context.SaveChangesAsync();
            }

            Tap("tap: Restore");
            _app.Phone.WaitFor("[file picker]");
            _app.Phone.Run("answer " + path);
            _app.Phone.WaitFor("? alert");
            _app.Phone.Run("answer OK");

            await using (var context = Db())
            {
                Assert.False(await context.Locations.AnyAsync(l => l.Name == marker));
                // The restored database must still hold the 24/7 schedule.
                Assert.True(await context.KeyAccessSchedules.AnyAsync(s => s.Name == "24/7"));
            }
        }

        [Fact]
        public async Task J37_ImportKeyUsers_WithConflicts_ExportThem_AndTheTemplate()
        {
            var name = "Imp" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Random card number between 100000 and int.MaxValue, so repeated runs don't reuse a
            // card.
            var card = (uint)new Random().Next(100000, int.MaxValue);
            // Header, one full user row with one Rfid key and Blocked set to true, then a row with
            // too few fields.
            string Csv(string phone) => WriteFile(name + ".csv",
                "ExpireDate,Name,Surname,Phone,Email,Key1,Key2,Key3,Department,AccessRight,Blocked\n" +
                $"unlim,{name},Doe,{phone},{name}@test.example,Rfid;{card},,,,Any,true\n" +
                "unlim,a row cut short\n");
            OpenDatabaseMaintain();

            Import(Csv("111"));
            var user = await FindUser(name);
            Assert.Equal("111", user.Phone);
            // Blocked true is stored as an inactive user.
            Assert.False(user.IsActive);
            Assert.Single(user.Keys);

            // Same name and card with a new phone. Overwrite updates the user, then a second
            // conflict naming the card is answered with Skip.
            Import(Csv("222"));
            Assert.Contains("[ImportConflictPopup]", _app.Phone.WaitFor("[ImportConflictPopup]"));
            Tap("button: Overwrite");
            _app.Phone.WaitFor($"{card}");
            Tap("button: Skip");
            _app.Phone.WaitFor("[DatabaseMaintainPage]");
            // Cancel on the conflict leaves the user as the second import wrote it: phone 222, one
            // key.
            Import(Csv("333"));
            _app.Phone.WaitFor("[ImportConflictPopup]");
            Tap("button: Cancel");
            _app.Phone.WaitFor("[DatabaseMaintainPage]");
            user = await FindUser(name);
            Assert.Equal("222", user.Phone);
            Assert.Single(user.Keys);

            Tap("tap: Export");
            _app.Phone.WaitFor("? choose");
            var shared = Notice("[share]", () => _app.Phone.Run("answer CSV"));
            Assert.Contains(name, File.ReadAllText(Regex.Match(shared, @"\[share\] file: (\S+)").Groups[1].Value));

            // the device formats dates the Russian way: the template's date still reads as the expiry
            void Format(CultureInfo culture) => _app.Run(() => Task.FromResult(CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = culture));
            var english = CultureInfo.CurrentCulture;
            Format(new CultureInfo("ru"));
            // The template is made under Russian date formatting and opened through the launcher.
            var template = Notice("[launcher]", () => Tap("Download template"));
            Format(english);
            Assert.Contains(".xls", template);

            // Overwrite on a key conflict moves the card to the imported user
            WriteFile(name + "b.csv", File.ReadAllText(Path.Combine(_app.DataDir, name + ".csv")).Replace(name, name + "b"));
            Import(Path.Combine(_app.DataDir, name + "b.csv"));
            _app.Phone.WaitFor($"{card}");
            Tap("button: Overwrite");
            _app.Phone.WaitFor("[DatabaseMaintainPage]");
            Assert.Empty((await FindUser(name)).Keys);
            // After Overwrite, the card belongs to the newly imported user and the first user has
            // no keys left.
            Assert.Equal(card, (await FindUser(name + "b")).Keys.Single().Key.GetCardNumber());
            // the template's example user imports with its three keys
            Format(new CultureInfo("ru"));
            // The launcher notice carries a file URI, and LocalPath turns it into the path the
            // picker expects.
            Import(new Uri(Regex.Match(template, @"open: (\S+\.xlsx)").Groups[1].Value).LocalPath);
            Format(english);
            var john = await FindUser("John");
            Assert.Contains(john.Keys, k => k.Type == UserKeyType.Pincode && k.Representation == "44455");
            // The template's date, read under Russian formatting, must still come out as today's
            // expiry.
            Assert.Equal(DateTime.Today, john.DateEnd?.Date);

            // A spreadsheet program leaves an empty cell out of its row: the cells after it keep their columns.
            var sheetFile = Path.Combine(_app.DataDir, name + "c.xlsx");
            using (var sheet = SpreadsheetDocument.Create(sheetFile, SpreadsheetDocumentType.Workbook))
            {
                // A null text makes no cell at all, and the letter comes from the cell's position.
                // For example, Row(2, "unlim", n, null, e, "Any") writes A2, B2, D2 and E2 and
                // leaves C2 out.
                Xlsx.Row Row(uint number, params string[] cells) => new Xlsx.Row(cells.Select((text, i) => text == null ? null :
                    new Xlsx.Cell { CellReference = $"{(char)('A' + i)}{number}", DataType = Xlsx.CellValues.String, CellValue = new Xlsx.CellValue(text) }).Where(c => c != null));
                sheet.AddWorkbookPart().Workbook = new Xlsx.Workbook();
                sheet.WorkbookPart.AddNewPart<WorksheetPart>().Worksheet = new Xlsx.Worksheet(new Xlsx.SheetData(
                    Row(1, "ExpireDate", "Name", "Phone", "Email", "AccessRightsName"),
                    Row(2, "unlim", name + "c", null, name + "c@test.example", "Any")));
            }
            Import(sheetFile);
            _app.Phone.WaitFor("[DatabaseMaintainPage]");
            user = await FindUser(name + "c");
            Assert.Equal(name + "c@test.example", user.Email);
            // The email in column D must not slide into Phone, which stays null.
            Assert.Null(user.Phone);
        }

        [Fact]
        public async Task J38_SendLogs_ZippedByEmailOverSmtp_OrShared()
        {
            using var smtp = new TinySmtp();
            // Points the app's SMTP settings at the loopback server.
            Preferences.Set("SmtpHost", "127.0.0.1");
            Preferences.Set("SmtpPort", smtp.Port);
            OpenSettings();

            Tap("Send logs");
            _app.Phone.WaitFor("? choose");
            _app.Phone.Run("answer Via email");
            _app.Phone.WaitFor("? prompt");
            // Answering the address prompt sends the zipped logs, and a toast reports it.
            var sent = Notice("[toast]", () => _app.Phone.Run("answer support@test.example"));
            // The full SMTP transcript, including the message body, is available once the client
            // quits or disconnects.
            var mail = await smtp.Received;
            Assert.Contains("Logs", sent);
            Assert.Contains("RCPT TO:<support@test.example>", mail);
            Assert.Contains(".zip", mail);

            Tap("Send logs");
            _app.Phone.WaitFor("? choose");
            var shared = Notice("[share]", () => _app.Phone.Run("answer Via share"));
            Assert.Matches(@"\[share\] file: \S+\.zip", shared);
        }

        [Fact]
        public async Task J41_QrScanOfTheLabel_JoinsTheControllersAccessPoint_AndReachesIt()
        {
            // Port 0 lets the simulated device pick a free port, which is read back from
            // device.Port.
            using var device = new ControllerDevice.Device(new ControllerDevice.DeviceOptions { Port = 0, SerialNumber = 100041, Log = TextWriter.Null });
            device.Start();
            var controller = new ControlPointVm { Port = device.Port };

            // The scan is started and not awaited, so the test can answer the QR prompt with a
            // Wi-Fi join payload.
            var scan = _app.Phone.Invoke(() => _app.Resolve<IDirectService>().QrCodeDirect(controller));
            _app.Phone.WaitFor("QR scan");
            _app.Phone.Run("answer WIFI:S:LR-100001;;");

            Assert.True(await scan);
            Assert.Equal("127.0.0.1", controller.DirectIp);
            // The asserted serial is the one the device was built with, not a number from the
            // scanned text.
            Assert.Equal(100041u, controller.SerialNumber);
        }

        [Fact]
        public void J40_ExportedEffectsAndRenderers_RestyleTheirControlsOnTheHost()
        {
            OpenSettings();
            var tinted = _app.Phone.Invoke(() =>
            {
                // The first switch on the settings page is checked through its native view. The
                // renderer's view holds a SwitchCompat as its first child.
                var sw = (Switch)_app.Phone.Items.First(i => i.Kind == "switch").Element;
                var native = (AndroidX.AppCompat.Widget.SwitchCompat)((Android.Views.ViewGroup)Xamarin.Forms.Platform.Android.Platform.GetRenderer(sw).View).GetChildAt(0);
                return native.ThumbDrawable.TintList != null && native.TrackDrawable.TintList != null;
            });
            Assert.True(tinted);

            var radio = new ControllerApp.Controls.RadioButton.RadioButton { Text = "j40 radio", Checked = true };
            var picker = new ControllerApp.Controls.ColorPickerView { Color = Color.Red };
            var check = new ControllerApp.Controls.NativeCheckbox();
            var image = new FFImageLoading.Forms.CachedImage();
            var page = new ContentPage { Content = new StackLayout { Children = { radio, picker, check, image } } };
            // Pushing the page onto the flyout's detail navigation makes the platform create
            // renderers for its controls.
            _app.Run(() => ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(page));
            _app.Phone.Invoke(() =>
            {
                // Each control must be drawn by the app's own renderer type. The radio renderer
                // must also carry the text and checked state over.
                var radioRenderer = Assert.IsType<ControllerApp.Droid.Renderers.RadioButtonRenderer>(Xamarin.Forms.Platform.Android.Platform.GetRenderer(radio));
                Assert.Equal("j40 radio", radioRenderer.Control.Text);
                Assert.True(radioRenderer.Control.Checked);
                var pickerRenderer = Assert.IsType<ControllerApp.Droid.Renderers.ColorPickerViewRenderer>(Xamarin.Forms.Platform.Android.Platform.GetRenderer(picker));
                Assert.NotNull(pickerRenderer.Control);
                Assert.IsType<ControllerApp.Droid.Renderers.CheckboxRenderer>(Xamarin.Forms.Platform.Android.Platform.GetRenderer(check));
                Assert.IsType<ControllerApp.Droid.Renderers.FFImage_CachedImageRenderer>(Xamarin.Forms.Platform.Android.Platform.GetRenderer(image));
            });
            // Leaves the pushed page so later tests start from home.
            _app.Home();
        }

        /// <summary>
        /// A new context per call, disposed by the caller.
        /// </summary>
        private EvvirenDbContext Db() => (EvvirenDbContext)_app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();

        private async Task<KeyUser> FindUser(string name)
        {
            await using var context = Db();
            // Keys are included for the key assertions. SingleAsync throws when no user, or more
            // than one, has the name.
            return await context.KeyUsers.Include(u => u.Keys).SingleAsync(u => u.Name == name);
        }

        private void Import(string file)
        {
            // Import opens a file picker, which is answered with a full file path.
            Tap("tap: IMPORT");
            _app.Phone.WaitFor("[file picker]");
            _app.Phone.Run("answer " + file);
        }

        private string WriteFile(string name, string text)
        {
            // Files go into the app's data directory. The returned path is what the picker answer
            // needs.
            var path = Path.Combine(_app.DataDir, name);
            File.WriteAllText(path, text);
            return path;
        }

        private void OpenSettings()
        {
            _app.Home();
            _app.Phone.Run("menu");
            // Menu row 10 opens the settings root.
            _app.Phone.Run("tap 10");
            _app.Phone.WaitFor("[RootSettingsPage]");
        }

        private void OpenDatabaseMaintain()
        {
            OpenSettings();
            Tap("Database maintain");
            _app.Phone.WaitFor("[DatabaseMaintainPage]");
        }

        // Runs the action and returns the first notice (share, toast...) it brought to the screen.
        private string Notice(string start, Action action)
        {
            // Only log lines added after this point count, so an older notice with the same prefix
            // is ignored.
            var since = _app.Phone.Log.Count;
            action();
            // Polls up to 300 times, 100 ms apart, about 30 seconds in all.
            for (var i = 0; i < 300; i++, System.Threading.Thread.Sleep(100))
            {
                var notice = _app.Phone.Log.Skip(since).FirstOrDefault(l => l.StartsWith(start));
                if (notice != null)
                    return notice;
            }
            // The timeout message lists every line logged since the action, to show what appeared
            // instead.
            throw new TimeoutException($"no {start} notice: " + string.Join("\n", _app.Phone.Log.Skip(since)));
        }

        /// <summary>
        /// Reads the current screen each time, so element numbers are never stale.
        /// </summary>
        private string Tap(string text) => _app.Phone.Run("tap " + Find(text));

        private int Find(string text) => AppFixture.ItemOf(_app.Phone.Screen(), text);

        /// <summary>
        /// A one-message SMTP server on a loopback port: what the client sent, commands and data.
        /// </summary>
        private sealed class TinySmtp : IDisposable
        {
            /// <summary>
            /// Port 0 lets the OS choose a free loopback port. Port reads it back after Start.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

            public TinySmtp()
            {
                _listener.Start();
                // Serving starts in the constructor, so the listener accepts before the app is
                // pointed at it.
                Received = Serve();
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;
            public Task<string> Received { get; }

            private async Task<string> Serve()
            {
                // Accepts exactly one client. If none connects within 30 seconds, the wait throws
                // TimeoutException.
                using var client = await _listener.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(30));
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                var log = new StringBuilder();
                // SMTP clients wait for a 220 greeting before sending their first command.
                await writer.WriteLineAsync("220 test");
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    log.AppendLine(line);
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    // After DATA, every line up to the lone "." terminator is the message and goes
                    // into the log too.
                    if (verb == "DATA")
                    {
                        await writer.WriteLineAsync("354 go");
                        while ((line = await reader.ReadLineAsync()) != null && line != ".")
                            log.AppendLine(line);
                        await writer.WriteLineAsync("250 queued");
                    }
                    else if (verb == "QUIT")
                    {
                        await writer.WriteLineAsync("221 bye");
                        break;
                    }
                    else
                        await writer.WriteLineAsync("250 ok");
                }
                return log.ToString();
            }

            /// <summary>
            /// Stopping the listener releases the port even when no client ever connected.
            /// </summary>
            public void Dispose() => _listener.Stop();
        }
    }
}
