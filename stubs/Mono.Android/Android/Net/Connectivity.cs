// Stand-in for Mono.Android (not served here): Android.Net.ConnectivityManager: network requests fulfilled by the Wi-Fi radio stand-in, with their callbacks, and the process binding.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Net.Wifi;

namespace Android.Net
{
    public enum NetCapability { Internet = 12 }
    public enum TransportType { Wifi = 1 }

    public abstract class NetworkSpecifier : Java.Lang.Object
    {
    }

    public class Network : Java.Lang.Object
    {
        internal Network(string ssid)
        {
            Ssid = ssid;
        }

        internal string Ssid { get; }

        public override string ToString() => Ssid;
    }

    public class NetworkRequest : Java.Lang.Object
    {
        internal readonly List<NetCapability> Capabilities = new List<NetCapability>();
        internal readonly List<TransportType> Transports = new List<TransportType>();
        internal NetworkSpecifier Specifier;

        public class Builder : Java.Lang.Object
        {
            private readonly NetworkRequest _request = new NetworkRequest();

            public Builder AddCapability(NetCapability capability) { _request.Capabilities.Add(capability); return this; }
            public Builder AddTransportType(TransportType transportType) { _request.Transports.Add(transportType); return this; }
            public Builder SetNetworkSpecifier(NetworkSpecifier networkSpecifier) { _request.Specifier = networkSpecifier; return this; }
            public NetworkRequest Build() => _request;
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        private sealed class Request
        {
            public NetworkRequest NetworkRequest;
            public Network Network;
            public bool JoinedBySpecifier;
            public string Previous;
        }

        private readonly WifiRadio _radio;
        private readonly object _gate = new object();
        private readonly Dictionary<NetworkCallback, Request> _requests = new Dictionary<NetworkCallback, Request>();
        private Network _bound;

        internal ConnectivityManager(WifiRadio radio)
        {
            _radio = radio;
            _radio.ConnectionChanged += OnConnectionChanged;
        }

        // A Wi-Fi specifier makes the radio join that network (refused on a wrong passphrase or when it is not in the air);
        // without one the current Wi-Fi network satisfies the request. The callback runs off the UI thread, as on Android.
        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback) =>
            RequestNetwork(request, networkCallback, 0);

        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback, int timeoutMs)
        {
            var entry = new Request { NetworkRequest = request };
            lock (_gate)
            {
                if (_requests.ContainsKey(networkCallback))
                    throw new Java.Lang.IllegalArgumentException("NetworkCallback was already registered");
                _requests.Add(networkCallback, entry);
            }
            Task.Run(() =>
            {
                string ssid = null;
                if (request.Specifier is WifiNetworkSpecifier specifier)
                {
                    var previous = _radio.Connected;
                    if (_radio.Join(specifier.Ssid, specifier.Passphrase))
                    {
                        ssid = specifier.Ssid;
                        entry.JoinedBySpecifier = true;
                        entry.Previous = previous == ssid ? null : previous;
                    }
                }
                else if (request.Transports.Contains(TransportType.Wifi))
                {
                    ssid = _radio.Connected;
                }

                if (ssid == null)
                {
                    lock (_gate) _requests.Remove(networkCallback);
                    networkCallback.OnUnavailable();
                    return;
                }
                var network = new Network(ssid);
                lock (_gate) entry.Network = network;
                networkCallback.OnAvailable(network);
            });
        }

        // Releasing a specifier request lets the radio go back to the network it was on before.
        public void UnregisterNetworkCallback(NetworkCallback networkCallback)
        {
            Request entry;
            lock (_gate)
            {
                if (!_requests.TryGetValue(networkCallback, out entry))
                    throw new Java.Lang.IllegalArgumentException("NetworkCallback was not registered");
                _requests.Remove(networkCallback);
            }
            if (entry.JoinedBySpecifier && entry.Network != null && _radio.Connected == entry.Network.Ssid)
                _radio.Return(entry.Previous);
        }

        // Null unbinds; a network that is no longer up cannot be bound.
        public bool BindProcessToNetwork(Network network)
        {
            if (network != null && _radio.Connected != network.Ssid) return false;
            lock (_gate) _bound = network;
            return true;
        }

        public static bool SetProcessDefaultNetwork(Network network) =>
            ((ConnectivityManager)Android.Content.SystemServices.Get(Android.Content.Context.ConnectivityService)).BindProcessToNetwork(network);

        private void OnConnectionChanged(string left, string joined)
        {
            if (left == null) return;
            List<KeyValuePair<NetworkCallback, Request>> lost;
            lock (_gate)
            {
                lost = _requests.Where(r => r.Value.Network?.Ssid == left).ToList();
                foreach (var r in lost) r.Value.Network = null;
                if (_bound?.Ssid == left) _bound = null;
            }
            foreach (var r in lost)
            {
                var network = new Network(left);
                Task.Run(() => r.Key.OnLost(network));
            }
        }

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network)
            {
            }

            public virtual void OnLost(Network network)
            {
            }

            public virtual void OnUnavailable()
            {
            }
        }
    }
}

namespace Android.Content
{
    // The system services a context hands out: one Wi-Fi and one connectivity manager over the one radio.
    internal static class SystemServices
    {
        private static readonly System.Lazy<Android.Net.Wifi.WifiManager> Wifi =
            new System.Lazy<Android.Net.Wifi.WifiManager>(() => new Android.Net.Wifi.WifiManager(Android.Net.Wifi.WifiRadio.Instance));

        private static readonly System.Lazy<Android.Net.ConnectivityManager> Connectivity =
            new System.Lazy<Android.Net.ConnectivityManager>(() => new Android.Net.ConnectivityManager(Android.Net.Wifi.WifiRadio.Instance));

        public static object Get(string name)
        {
            switch (name)
            {
                case Context.WifiService: return Wifi.Value;
                case Context.ConnectivityService: return Connectivity.Value;
                default: return null;
            }
        }
    }
}
