/*
 * Runs user journeys against the whole app held by AppFixture, which every class in the "app"
 * collection shares. Home() returns the current screen text, and Phone.Run sends commands such as
 * menu, tap N and back, returning the screen afterwards. WaitFor returns the screen once the given
 * text shows. Other checks resolve services from the fixture and inspect the database and
 * encryption keys that start-up created.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Extensions;
using ControllerApp.Services.SqLite;
using Xunit;

namespace ControllerApp.Tests
{
    /// <summary>
    /// J1 start, J2 menu and control panel, J42 back button, J39 the Wi-Fi service.
    /// </summary>
    [Collection("app")]
    public class StartTests
    {
        /// <summary>
        /// Injected by the collection, so all tests here drive the same app; the screen tests begin
        /// with Home().
        /// </summary>
        private readonly AppFixture _app;

        public StartTests(AppFixture app) => _app = app;

        [Fact]
        public async Task J1_Start_MigratesTheDatabase_MakesTheKeys_AndEndsOnTheControlPanel()
        {
            var screen = _app.Home();

            Assert.Contains("Control Panel [ControlPanelPage]", screen);
            Assert.True(File.Exists(Path.Combine(_app.DataDir, "controllers.db3")));
            // Cast to the concrete context to reach AllMigrationsApplied and its tables.
            await using var context = (EvvirenDbContext)_app.Resolve<IEvvirenDbContextFactory>().CreateEvvirenDbContext();
            Assert.True(context.AllMigrationsApplied());
            // After start the "24/7" access schedule must already exist in the database.
            Assert.Contains(context.KeyAccessSchedules, s => s.Name == "24/7");
            var (key, vector) = await _app.Resolve<IEncryptionService>().GetControllerEncryptionKeys();
            // The key must be 32 bytes; for the vector only its presence is checked.
            Assert.Equal(32, key.Length);
            Assert.NotNull(vector);
        }

        [Theory]
        [InlineData(1, "LimitsInformationPage")]
        [InlineData(3, "ControlPointsPage")]
        [InlineData(4, "KeyUsersPage")]
        [InlineData(5, "LocationsPage")]
        [InlineData(6, "KeyUserRightsPage")]
        [InlineData(7, "OnlineEventsMonitorPage")]
        [InlineData(8, "ReportsPage")]
        [InlineData(9, "ManualControlPage")]
        [InlineData(10, "RootSettingsPage")]
        [InlineData(11, "AboutPopup")]
        public void J2_EachMenuEntry_OpensItsPage(int row, string page)
        {
            _app.Home();
            // Rows are positions in the menu opened here; row 11 is the About popup.
            _app.Phone.Run("menu");

            _app.Phone.Run($"tap {row}");

            // The bracketed name in the screen text shows which page is open.
            Assert.Contains($"[{page}]", _app.Phone.WaitFor($"[{page}]"));
        }

        [Theory]
        [InlineData(1, "ControlPointsPage")]
        [InlineData(2, "KeyUsersPage")]
        [InlineData(5, "OnlineEventsMonitorPage")]
        [InlineData(8, "RootSettingsPage")]
        public void J2_ControlPanelTiles_OpenTheirPages(int tile, string page)
        {
            _app.Home();

            // Tile numbers are positions on the control panel that Home() shows.
            _app.Phone.Run($"tap {tile}");

            Assert.Contains($"[{page}]", _app.Phone.WaitFor($"[{page}]"));
        }

        [Fact]
        public void J42_AnOpenPopup_TakesTheBackPressFirst()
        {
            _app.Home();
            _app.Phone.Run("menu");
            _app.Phone.Run("tap 11");
            _app.Phone.WaitFor("[AboutPopup]");

            // With the About popup open, back must close only the popup and not raise the Exit
            // prompt.
            var screen = _app.Phone.Run("back");

            Assert.DoesNotContain("[AboutPopup]", screen);
            Assert.DoesNotContain("Exit", screen);
            // The app is still running after the back press: the menu opens and lists Control
            // Panel.
            Assert.Contains("Control Panel", _app.Phone.Run("menu"));
        }

        [Fact]
        public async Task J39_WifiService_ScansTheRadio_JoinsANetwork_AndReportsItsGateway()
        {
            var wifi = _app.Resolve<IWifiService>();

            var networks = await wifi.GetWifiNetworks();
            // Joins LR-100001 with no password.
            var joined = await wifi.ConnectToWiFi("LR-100001", null);

            Assert.Contains(networks, n => n.SSID == "LR-100001");
            Assert.True(joined.IsSuccess);
            Assert.Equal("127.0.0.1", wifi.GetGatewayAddress());
            Assert.True(wifi.Disconnect("LR-100001"));
            // Last: a refused request tears itself down (Disconnect) on the callback's thread after it answers.
            var refused = await wifi.ConnectToWiFi("HomeNet", "wrong", ControllerApp.Models.WiFiSecurity.WPA);
            Assert.False(refused.IsSuccess);
        }
    }
}
