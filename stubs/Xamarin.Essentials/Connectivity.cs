// Stand-in for Xamarin.Essentials (not served here): Connectivity read from this machine's network interfaces (System.Net.NetworkInformation) and the phone's Wi-Fi radio.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        Internet
    }

    public enum ConnectionProfile
    {
        Unknown,
        Cellular,
        Ethernet,
        WiFi
    }

    public static class Connectivity
    {
        // Internet when a non-loopback interface is up (no reachability probe), Local when only loopback is up, else None.
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = UpInterfaces().ToList();
                if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    return NetworkAccess.Internet;
                return up.Count > 0 ? NetworkAccess.Local : NetworkAccess.None;
            }
        }

        // One profile per kind of non-loopback interface that is up, and WiFi while the phone's Wi-Fi radio is joined to a network.
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            UpInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => ToProfile(n.NetworkInterfaceType))
                .Concat(WifiJoined ? new[] { ConnectionProfile.WiFi } : new ConnectionProfile[0])
                .Distinct()
                .ToList();

        private static bool WifiJoined =>
            (Platform.CurrentActivity?.GetSystemService(Android.Content.Context.WifiService) as Android.Net.Wifi.WifiManager)?.ConnectionInfo.SupplicantState == Android.Net.Wifi.SupplicantState.Completed;

        private static IEnumerable<NetworkInterface> UpInterfaces() =>
            NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up);

        private static ConnectionProfile ToProfile(NetworkInterfaceType type)
        {
            switch (type)
            {
                case NetworkInterfaceType.Wireless80211:
                    return ConnectionProfile.WiFi;
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Ethernet3Megabit:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.GigabitEthernet:
                    return ConnectionProfile.Ethernet;
                case NetworkInterfaceType.Ppp:
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    return ConnectionProfile.Cellular;
                default:
                    return ConnectionProfile.Unknown;
            }
        }
    }
}
