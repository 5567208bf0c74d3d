using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AndroidHost;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ControllerApp.Tests
{
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>
    /// The program as it starts on the phone: the host launches MainActivity on a fresh data
    /// folder, with the cloud and a controller stand-in on free loopback ports. One per test run
    /// (the phone's hooks are process-wide).
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public AppFixture()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "controllerapp-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Cloud = new CloudApi.CloudServer(0, Path.Combine(DataDir, "cloud.json")) { Log = null };
            Cloud.Start();
            Device = new ControllerDevice.Device(new ControllerDevice.DeviceOptions
            {
                Port = 0, SerialNumber = 100001, StateFile = Path.Combine(DataDir, "device.json"), Log = TextWriter.Null
            });
            Device.Start();
            WifiFile = Path.Combine(DataDir, "wifi.json");
            File.WriteAllText(WifiFile, "{\"Gateway\":\"127.0.0.1\",\"Connected\":\"HomeNet\",\"Networks\":[" +
                "{\"Ssid\":\"LR-100001\",\"Level\":-40,\"Capabilities\":\"[ESS]\"}," +
                "{\"Ssid\":\"HomeNet\",\"Level\":-60,\"Capabilities\":\"[WPA2-PSK-CCMP][ESS]\",\"Password\":\"secret123\"}]}");
            Phone = Phone.Start(new PhoneOptions
            {
                DataDir = DataDir,
                WifiFile = WifiFile,
                Preferences = { ["WebApiUrl"] = Cloud.BaseUrl }
            });
            Phone.WaitFor("Control Panel", TimeSpan.FromSeconds(60));
        }

        public string DataDir { get; }
        public string WifiFile { get; }
        public Phone Phone { get; }
        public CloudApi.CloudServer Cloud { get; }
        public ControllerDevice.Device Device { get; }

        public T Resolve<T>() => Phone.Invoke(() => (T)((PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve(typeof(T)));

        /// <summary>
        /// Runs an async call on the UI thread and waits for it.
        /// </summary>
        public T Run<T>(Func<Task<T>> func) => Phone.Invoke(func).GetAwaiter().GetResult();

        public void Run(Func<Task> func) => Phone.Invoke(func).GetAwaiter().GetResult();

        /// <summary>
        /// Back to the control panel, as after a fresh start.
        /// </summary>
        public string Home()
        {
            Run(() => Resolve<INavigationService>().NavigateAsync("/MainPage/NavigationPage/ControlPanelPage"));
            return Phone.WaitFor("Control Panel");
        }

        /// <summary>
        /// The number of the screen's first element whose line holds the text.
        /// </summary>
        public static int ItemOf(string screen, string text)
        {
            var line = screen.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => Regex.IsMatch(l, @"^\[\d+\]") && l.Contains(text))
                       ?? throw new InvalidOperationException($"'{text}' is not on the screen:\n{screen}");
            return int.Parse(Regex.Match(line, @"^\[(\d+)\]").Groups[1].Value);
        }

        public void Dispose()
        {
            Phone.Dispose();
            Device.Dispose();
            Cloud.Dispose();
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
