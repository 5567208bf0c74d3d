// Stand-in for Mono.Android (not served here): Android.Net.Wifi.WifiManager and its types over the Wi-Fi radio stand-in (scans, saved networks, joining, DHCP info).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.Content;
using Java.Util;

namespace Android.Net.Wifi
{
    public enum WifiStatus { Current = 0, Disabled = 1, Enabled = 2 }
    public enum GroupCipherType { Wep40 = 0, Wep104 = 1, Tkip = 2, Ccmp = 3 }
    public enum ProtocolType { Wpa = 0, Rsn = 1 }
    public enum PairwiseCipherType { None = 0, Tkip = 1, Ccmp = 2 }
    public enum KeyManagementType { None = 0, WpaPsk = 1 }
    public enum AuthAlgorithmType { Open = 0, Shared = 1 }
    public enum SupplicantState { Disconnected, Completed }
    public enum WifiMode { FullHighPerf = 3 }
    public enum NetworkStatus { SuggestionsSuccess = 0 }

    public class ScanResult : Java.Lang.Object
    {
        public string Ssid { get; internal set; }
        public int Level { get; internal set; }
        public string Capabilities { get; internal set; }
    }

    public class WifiInfo : Java.Lang.Object
    {
        // Android's SSID of a joined network is in double quotes.
        public string SSID { get; internal set; }
        public SupplicantState SupplicantState { get; internal set; }
        public int IpAddress { get; internal set; }
    }

    public class DhcpInfo : Java.Lang.Object
    {
        // IPv4 addresses as Android packs them: the first octet in the low byte.
        public int Gateway;
        public int IpAddress;
    }

    public class WifiConfiguration : Java.Lang.Object
    {
        public string Ssid { get; set; }
        public WifiStatus StatusField { get; set; }
        public bool HiddenSSID { get; set; }
        public BitSet AllowedGroupCiphers { get; } = new BitSet();
        public BitSet AllowedProtocols { get; } = new BitSet();
        public BitSet AllowedPairwiseCiphers { get; } = new BitSet();
        public BitSet AllowedKeyManagement { get; } = new BitSet();
        public BitSet AllowedAuthAlgorithms { get; } = new BitSet();
        public string[] WepKeys { get; } = new string[4];
        public int WepTxKeyIndex { get; set; }
        public string PreSharedKey { get; set; }
        public int Priority { get; set; }
        public int NetworkId { get; set; } = -1;
    }

    public class WifiNetworkSpecifier : NetworkSpecifier
    {
        internal string Ssid;
        internal string Passphrase;

        public class Builder : Java.Lang.Object
        {
            private string _ssid;
            private string _passphrase;

            public Builder SetSsid(string ssid) { _ssid = ssid; return this; }
            public Builder SetWpa2Passphrase(string passphrase) { _passphrase = passphrase; return this; }

            public WifiNetworkSpecifier Build()
            {
                if (string.IsNullOrEmpty(_ssid)) throw new Java.Lang.IllegalArgumentException("ssid not set");
                return new WifiNetworkSpecifier { Ssid = _ssid, Passphrase = _passphrase };
            }
        }
    }

    public class WifiNetworkSuggestion : Java.Lang.Object
    {
        internal string Ssid;
        internal string Passphrase;

        public override bool Equals(object obj) => obj is WifiNetworkSuggestion o && o.Ssid == Ssid && o.Passphrase == Passphrase;
        public override int GetHashCode() => HashCode.Combine(Ssid, Passphrase);

        public class Builder : Java.Lang.Object
        {
            private string _ssid;
            private string _passphrase;

            public Builder SetSsid(string ssid) { _ssid = ssid; return this; }
            public Builder SetWpa2Passphrase(string passphrase) { _passphrase = passphrase; return this; }

            public WifiNetworkSuggestion Build()
            {
                if (string.IsNullOrEmpty(_ssid)) throw new Java.Lang.IllegalArgumentException("ssid not set");
                return new WifiNetworkSuggestion { Ssid = _ssid, Passphrase = _passphrase };
            }
        }
    }

    public class WifiManager : Java.Lang.Object
    {
        public const string ScanResultsAvailableAction = "android.net.wifi.SCAN_RESULTS";
        public const string ActionWifiNetworkSuggestionPostConnection = "android.net.wifi.action.WIFI_NETWORK_SUGGESTION_POST_CONNECTION";

        private readonly WifiRadio _radio;
        private readonly object _gate = new object();
        private readonly List<WifiConfiguration> _configured = new List<WifiConfiguration>();
        private readonly List<WifiNetworkSuggestion> _suggestions = new List<WifiNetworkSuggestion>();
        private List<ScanResult> _scanResults = new List<ScanResult>();
        private int _nextNetworkId;
        private int _joinedNetworkId = -1;

        internal WifiManager(WifiRadio radio)
        {
            _radio = radio;
        }

        public bool IsWifiEnabled => _radio.Enabled;

        // Scans the air; the results are announced with the SCAN_RESULTS broadcast.
        public bool StartScan()
        {
            if (!_radio.Enabled) return false;
            var results = _radio.Scan().Select(n => new ScanResult { Ssid = n.Ssid, Level = n.Level, Capabilities = n.Capabilities ?? string.Empty }).ToList();
            lock (_gate) _scanResults = results;
            // The broadcast goes out before StartScan returns, so receivers run inside this call.
            // On Android the scan runs in the background and the broadcast comes later.
            Broadcasts.Send(new Intent(ScanResultsAvailableAction));
            return true;
        }

        public IList<ScanResult> ScanResults
        {
            get { lock (_gate) return _scanResults.ToList(); }
        }

        public IList<WifiConfiguration> ConfiguredNetworks
        {
            get { lock (_gate) return _configured.ToList(); }
        }

        public WifiInfo ConnectionInfo
        {
            get
            {
                // There is no permission or location check here: the quoted SSID is reported
                // whenever a network is joined. Android reports "<unknown ssid>" to an app without
                // location access.
                var ssid = _radio.Connected;
                return new WifiInfo
                {
                    SSID = ssid == null ? "<unknown ssid>" : "\"" + ssid + "\"",
                    SupplicantState = ssid == null ? SupplicantState.Disconnected : SupplicantState.Completed,
                    IpAddress = ssid == null ? 0 : Pack(_radio.PhoneIp)
                };
            }
        }

        // Zeros while not joined to any network, as Android reports.
        public DhcpInfo DhcpInfo
        {
            get
            {
                if (_radio.Connected == null) return new DhcpInfo();
                return new DhcpInfo { Gateway = Pack(_radio.Gateway), IpAddress = Pack(_radio.PhoneIp) };
            }
        }

        public int AddNetwork(WifiConfiguration config)
        {
            if (string.IsNullOrEmpty(config?.Ssid)) return -1;
            lock (_gate)
            {
                config.NetworkId = _nextNetworkId++;
                _configured.Add(config);
            }
            return config.NetworkId;
        }

        // Enables a saved network; with attemptConnect the radio tries to join it with the saved key.
        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            WifiConfiguration config;
            lock (_gate) config = _configured.FirstOrDefault(c => c.NetworkId == netId);
            if (config == null || !_radio.Enabled) return false;
            config.StatusField = WifiStatus.Enabled;
            if (attemptConnect && _radio.Join(Unquote(config.Ssid), Unquote(config.PreSharedKey ?? config.WepKeys[0])))
            {
                lock (_gate) _joinedNetworkId = netId;
            }
            return true;
        }

        public bool RemoveNetwork(int netId)
        {
            bool leave;
            lock (_gate)
            {
                if (_configured.RemoveAll(c => c.NetworkId == netId) == 0) return false;
                leave = _joinedNetworkId == netId;
                if (leave) _joinedNetworkId = -1;
            }
            if (leave) _radio.Return(null);
            return true;
        }

        public bool Disconnect()
        {
            if (!_radio.Enabled) return false;
            lock (_gate) _joinedNetworkId = -1;
            _radio.Return(null);
            return true;
        }

        /// <summary>
        /// The lock type is ignored here, whereas Android uses it to choose the lock's mode.
        /// </summary>
        public WifiLock CreateWifiLock(WifiMode lockType, string tag) => new WifiLock(tag);

        // Keeps the suggestions; the radio joins the first one in the air and announces it with the post-connection broadcast.
        public NetworkStatus AddNetworkSuggestions(IList<WifiNetworkSuggestion> networkSuggestions)
        {
            lock (_gate)
            {
                foreach (var suggestion in networkSuggestions)
                    if (!_suggestions.Contains(suggestion)) _suggestions.Add(suggestion);
            }
            // The join happens right away, inside this call, and stops at the first suggestion the
            // radio accepts. On Android the platform picks a suggested network later, outside this
            // call.
            if (networkSuggestions.Any(s => _radio.Join(s.Ssid, s.Passphrase)))
                Broadcasts.Send(new Intent(ActionWifiNetworkSuggestionPostConnection));
            // Success is always reported here, even when some suggestions were already held and
            // skipped. Android can return an error status instead.
            return NetworkStatus.SuggestionsSuccess;
        }

        // Android's formula: -100 dBm and below is level 0, -55 dBm and above the top level.
        public static int CalculateSignalLevel(int rssi, int numLevels)
        {
            const int minRssi = -100;
            const int maxRssi = -55;
            if (rssi <= minRssi) return 0;
            if (rssi >= maxRssi) return numLevels - 1;
            return (int)((float)(rssi - minRssi) * (numLevels - 1) / (maxRssi - minRssi));
        }

        internal static int Pack(IPAddress address) => BinaryPrimitives.ReadInt32LittleEndian(address.GetAddressBytes());

        private static string Unquote(string value) =>
            value != null && value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;

        public class WifiLock : Java.Lang.Object
        {
            private readonly object _gate = new object();
            private int _count;

            internal WifiLock(string tag)
            {
                Tag = tag;
            }

            public string Tag { get; }

            public bool IsHeld
            {
                get { lock (_gate) return _count > 0; }
            }

            public void Acquire()
            {
                lock (_gate) _count++;
            }

            // Reference-counted, as by default on Android: releasing an unheld lock is an error.
            public void Release()
            {
                lock (_gate)
                {
                    if (_count == 0) throw new Java.Lang.RuntimeException("WifiLock under-locked " + Tag);
                    _count--;
                }
            }
        }
    }
}
