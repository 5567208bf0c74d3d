// Stand-in for the access controller hardware (not served here): the console that starts the device and presents cards typed at it.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace ControllerDevice
{
    public static class Program
    {
        const string Usage = "usage: ControllerDevice [--address 127.0.0.1] [--port 2777] [--serial 100001] [--state FILE] [--password AP_PASSWORD]";

        public static int Main(string[] args)
        {
            var options = new DeviceOptions { Log = Console.Out };
            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--address" when value != null: options.Address = value; i++; break;
                    case "--port" when value != null: options.Port = int.Parse(value, CultureInfo.InvariantCulture); i++; break;
                    case "--serial" when value != null: options.SerialNumber = uint.Parse(value, CultureInfo.InvariantCulture); i++; break;
                    case "--state" when value != null: options.StateFile = value; i++; break;
                    case "--password" when value != null: options.Password = value; i++; break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return args[i] == "--help" || args[i] == "-h" ? 0 : 2;
                }
            }
            options.StateFile ??= $"controller-{options.SerialNumber}.json";

            using var device = new Device(options);
            device.Start();
            Console.WriteLine("commands: card NUMBER (decimal or 0x hex) | users | events | quit");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0)
                        continue;
                    try
                    {
                        switch (parts[0].ToLowerInvariant())
                        {
                            case "card" when parts.Length == 2:
                                device.PresentCard(parts[1]);
                                break;
                            case "users":
                                foreach (var u in device.State.Users)
                                    Console.WriteLine($"  user {u.Id} active={u.Active} schedule={u.ScheduleId} keys={string.Join(",", u.Keys)} expiry={u.Expiry}");
                                break;
                            case "events":
                                foreach (var e in device.State.Events.TakeLast(20))
                                    Console.WriteLine($"  {DateTimeOffset.FromUnixTimeSeconds(e.Time):u} {EventTypes.Name(e.Type)} user {e.Source}");
                                break;
                            case "quit":
                            case "exit":
                                stop.Set();
                                return;
                            default:
                                Console.WriteLine("commands: card NUMBER | users | events | quit");
                                break;
                        }
                    }
                    catch (FormatException)
                    {
                        Console.WriteLine("card number: decimal (e.g. 123456) or hex (e.g. 0x1E240)");
                    }
                    catch (OverflowException)
                    {
                        Console.WriteLine("card number: at most 4294967295");
                    }
                }
            }) { IsBackground = true }.Start();

            stop.Wait();
            return 0;
        }
    }
}
