// Stand-in for the cloud web API (not served here): the command line that starts CloudServer.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace CloudApi
{
    public static class Program
    {
        private const string Usage =
            "usage: CloudApi [--port N (5080)] [--state FILE (cloudapi-state.json)] [--ota-host IPv4 (127.0.0.1)] " +
            "[--relay-ip IPv4 (127.0.0.1)] [--relay-port N (2777)]";

        public static int Main(string[] args)
        {
            var port = 5080;
            var state = "cloudapi-state.json";
            var otaHost = "127.0.0.1";
            var relayIp = "127.0.0.1";
            var relayPort = 2777;
            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                bool ok;
                switch (args[i])
                {
                    case "--port": ok = int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out port) && port > 0 && port < 65536; break;
                    case "--state": ok = !string.IsNullOrEmpty(value); state = value; break;
                    case "--ota-host": ok = IsIPv4(value); otaHost = value; break;
                    case "--relay-ip": ok = IsIPv4(value); relayIp = value; break;
                    case "--relay-port": ok = int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out relayPort) && relayPort > 0 && relayPort < 65536; break;
                    default: ok = false; break;
                }
                if (!ok)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
                i++;
            }

            using (var server = new CloudServer(port, state) { OtaHost = otaHost, RelayIp = relayIp, RelayPort = relayPort })
            {
                server.Start();
                Console.WriteLine($"CloudApi listening on {server.BaseUrl} (state {state}, OTA host {otaHost}, relay {relayIp}:{relayPort}); Ctrl+C or SIGTERM stops it");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
                    stop.Wait();
            }
            return 0;
        }

        private static bool IsIPv4(string text) =>
            IPAddress.TryParse(text ?? "", out var ip) && ip.AddressFamily == AddressFamily.InterNetwork && text.Split('.').Length == 4;
    }
}
