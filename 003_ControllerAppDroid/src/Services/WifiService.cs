/*
 * Wraps the Android Wi-Fi manager to scan for networks, join or leave a network by SSID, hold a
 * high-performance Wi-Fi lock while connected, and read the SSID, IP address, gateway and netmask.
 * Every member goes through the lazily fetched manager from the application context. A scan is
 * asynchronous: a broadcast receiver registered by GetWifiNetworks completes the returned task and
 * then unregisters itself. ConnectToWiFi takes the lock only after it confirms the connection, and
 * both Disconnect overloads release it first. Android packs IPv4 addresses into ints with the
 * first octet in the low byte, so the address helpers reorder bytes before formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using ControllerApp.Droid.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Models;
using Java.Net;
using Serilog;
using Plugin.CurrentActivity;
using SupplicantState = Android.Net.Wifi.SupplicantState;

namespace ControllerApp.Droid.Services
{
    /// <summary>
    /// Derives from Java.Lang.Object so the service can live alongside the Android Java types it
    /// holds.
    /// </summary>
    public class WifiService : Java.Lang.Object, IWifiService
    {
        /// <summary>
        /// Replaced on each successful scan start, so it only refers to the most recently
        /// registered receiver.
        /// </summary>
        private WifiBroadcastReceiver _wifiBroadcastReceiver;
        /// <summary>
        /// Number of one-second polls ConnectToWiFi makes after its initial two-second wait, so a
        /// connection gets about 22 seconds to complete.
        /// </summary>
        private const int MaxCount = 20;

        #region Implementation

        /// <summary>
        /// Tag passed to the platform when the Wi-Fi lock is created.
        /// </summary>
        protected const string WifiLockKey = "WifiLockKey";
        private WifiManager _wifiManager;

        /// <summary>
        /// Null until the first confirmed connection, and cleared again whenever a held lock is
        /// released.
        /// </summary>
        protected WifiManager.WifiLock WifiLock;

        /// <summary>
        /// Fetched from the current application context on first use and then cached for the life
        /// of this instance.
        /// </summary>
        protected WifiManager WiFiManagerImplementation
        {
            get
            {
                return _wifiManager ??
                       (_wifiManager = (WifiManager)CrossCurrentActivity.Current.AppContext.GetSystemService(Context.WifiService));
            }
        }

        #endregion
        
        /// <summary>
        /// The returned task completes with null when the platform refuses to start a scan.
        /// Otherwise it completes when the scan-results broadcast arrives and the receiver finds
        /// results.
        /// </summary>
        public Task<List<WifiNetwork>> GetWifiNetworks()
        {
            var taskCompletionSource = new TaskCompletionSource<List<WifiNetwork>>();
            if (WiFiManagerImplementation.StartScan())
            {
                _wifiBroadcastReceiver = new WifiBroadcastReceiver(taskCompletionSource, WiFiManagerImplementation);
                CrossCurrentActivity.Current.AppContext.RegisterReceiver(_wifiBroadcastReceiver, new IntentFilter(WifiManager.ScanResultsAvailableAction));
            }
            else
            {
                taskCompletionSource.TrySetResult(null);
            }
            
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Releases the lock even when Wi-Fi is off, so no lock outlives a disconnect request. When
        /// an id is given, the saved network is forgotten before the disconnect.
        /// </summary>
        public virtual bool Disconnect(int? networkIdToClear = default)
        {
            ReleaseWifiLock();
            if (!WiFiManagerImplementation.IsWifiEnabled) 
                return false;
            if (networkIdToClear.HasValue)
            {
                WiFiManagerImplementation.RemoveNetwork(networkIdToClear.Value);
            }
            return WiFiManagerImplementation.Disconnect();
        }

        /// <summary>
        /// A lookup result of -1 means no saved entry matches the SSID, so the method disconnects
        /// without removing anything.
        /// </summary>
        public virtual bool Disconnect(string ssid)
        {
            var networkId = GetExistingNetworkId(WiFiManagerImplementation, ssid);
            if (networkId == -1)
                return Disconnect();
            return Disconnect(networkId);
        }

        #region ConnectToWiFi

        /// <summary>
        /// Never throws. Any exception becomes a failure result carrying that exception with
        /// network id -1.
        /// </summary>
        public virtual async Task<ConnectResult> ConnectToWiFi(string ssid, string password, WiFiSecurity wifiSecurity = WiFiSecurity.Open)
        {
            try
            {
                // Android expects a plain-text SSID wrapped in double quotes. HiddenSSID makes the
                // platform probe for the network even if it is not broadcasting.
                var wifiConfiguration = new WifiConfiguration
                {
                    Ssid = $"\"{ssid}\"",
                    StatusField = WifiStatus.Enabled,
                    HiddenSSID = true
                };

                // These cipher and protocol bits are set for every security type, and the switch
                // below only adds to them or clears authentication algorithms.
                wifiConfiguration.AllowedGroupCiphers.Set((int)GroupCipherType.Wep40);
                wifiConfiguration.AllowedGroupCiphers.Set((int)GroupCipherType.Wep104);

                wifiConfiguration.AllowedProtocols.Set((int)ProtocolType.Rsn);
                wifiConfiguration.AllowedProtocols.Set((int)ProtocolType.Wpa);

                wifiConfiguration.AllowedPairwiseCiphers.Set((int)PairwiseCipherType.Ccmp);
                wifiConfiguration.AllowedPairwiseCiphers.Set((int)PairwiseCipherType.Tkip);

                // A security value not listed here leaves only the common bits above, with no key
                // management set.
                switch (wifiSecurity)
                {
                    case WiFiSecurity.Open:
                        wifiConfiguration.AllowedKeyManagement.Set((int)KeyManagementType.None);
                        wifiConfiguration.AllowedAuthAlgorithms.Clear();
                        wifiConfiguration.AllowedGroupCiphers.Set((int)GroupCipherType.Ccmp);
                        wifiConfiguration.AllowedGroupCiphers.Set((int)GroupCipherType.Tkip);
                        break;
                    case WiFiSecurity.WEP:
                        wifiConfiguration.AllowedKeyManagement.Set((int)KeyManagementType.None);
                        wifiConfiguration.AllowedAuthAlgorithms.Set((int)AuthAlgorithmType.Shared);
                        wifiConfiguration.AllowedAuthAlgorithms.Set((int)AuthAlgorithmType.Open);
                        wifiConfiguration.WepKeys[0] = $"\"{password}\"";
                        wifiConfiguration.WepTxKeyIndex = 0;
                        break;
                    case WiFiSecurity.WPA:
                        wifiConfiguration.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
                        wifiConfiguration.AllowedGroupCiphers.Set((int)GroupCipherType.Ccmp);
                        wifiConfiguration.AllowedGroupCiphers.Set((int)GroupCipherType.Tkip);
                        wifiConfiguration.AllowedAuthAlgorithms.Set((int)AuthAlgorithmType.Open);
                        if (!string.IsNullOrEmpty(password)) 
                            wifiConfiguration.PreSharedKey = $"\"{password}\"";
                        break;
                }

                // AddNetwork returns -1 when the entry cannot be added, for example when it
                // already exists. In that case the saved entry with the same SSID is reused, and
                // it is never removed on failure.
                var netId = WiFiManagerImplementation.AddNetwork(wifiConfiguration);
                var reusedExisting = netId == -1;
                if (netId == -1)
                {
                    netId = GetExistingNetworkId(WiFiManagerImplementation, ssid);
                    if (netId == -1)
                    {
                        return ConnectResult.Failure(-1, null);
                    }
                }

                // The second argument asks the platform to connect to this network in preference
                // to the others.
                if (!WiFiManagerImplementation.EnableNetwork(netId, true))
                {
                    // Removes an entry added here so a network that could not be enabled is not
                    // left saved.
                    if (!reusedExisting)
                        WiFiManagerImplementation.RemoveNetwork(netId);
                    return ConnectResult.Failure(-1, null);
                }

                await Task.Delay(TimeSpan.FromSeconds(2));
                var counter = 0;
                // Stops as soon as the supplicant reports Completed or after MaxCount polls. A
                // null ConnectionInfo counts as not completed.
                while (WiFiManagerImplementation.ConnectionInfo?.SupplicantState != SupplicantState.Completed &&
                       counter < MaxCount)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    counter++;
                }

                // Completed alone is not enough, because the device may have joined another
                // network. The current SSID must also match the quoted requested SSID, ignoring
                // case.
                var connected = WiFiManagerImplementation.ConnectionInfo?.SupplicantState == SupplicantState.Completed
                                && WiFiManagerImplementation.ConnectionInfo?.SSID?.Equals($"\"{ssid}\"", StringComparison.OrdinalIgnoreCase) == true;

                if (!connected)
                {
                    // On failure a network added here is removed and any Wi-Fi lock is dropped. The
                    // lock is taken only after a confirmed connection.
                    if (!reusedExisting)
                        WiFiManagerImplementation.RemoveNetwork(netId);
                    ReleaseWifiLock();
                }

                // Acquired only after a verified connection, so a failed attempt never holds the
                // radio in high-performance mode.
                if (connected)
                    AcquireWifiLock();

                return connected
                    ? ConnectResult.Success(netId)
                    : ConnectResult.Failure(netId, null);
            }
            catch (Exception e)
            {
                return ConnectResult.Failure(-1, e);
            }
        }

        #endregion
        
        /// <summary>
        /// Matches a saved entry's SSID against both the quoted and the raw form, ignoring case,
        /// and returns the first match. A null ssid is compared as an empty string in the raw form.
        /// </summary>
        protected virtual int GetExistingNetworkId(WifiManager wifiManager, string ssid)
        {
            var configuredNetworks = wifiManager.ConfiguredNetworks;
            if (configuredNetworks != null)
            {
                foreach (var existingConfig in configuredNetworks)
                {
                    if ($"\"{ssid}\"".Equals(existingConfig.Ssid, StringComparison.OrdinalIgnoreCase) || (ssid ?? "").Equals(existingConfig.Ssid, StringComparison.OrdinalIgnoreCase))
                        return existingConfig.NetworkId;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Raises config.Priority above every saved entry, and it never lowers it. For example,
        /// starting at 0 with saved priorities 3, 5 and 1, it becomes 4, then 6, and stays 6.
        /// </summary>
        protected virtual void AssignHighestPriority(WifiManager wifiManager, WifiConfiguration config)
        {
            var configuredNetworks = wifiManager.ConfiguredNetworks;
            if (configuredNetworks != null)
            {
                foreach (var existingConfig in configuredNetworks)
                {
                    if (config.Priority > existingConfig.Priority) continue;
                    config.Priority = existingConfig.Priority + 1;
                }
            }
        }
        
        /// <summary>
        /// Returns null when Wi-Fi is disabled.
        /// </summary>
        public virtual string GetGatewayAddress()
        {
            if (!WiFiManagerImplementation.IsWifiEnabled)
                return null;
            
            var address = WiFiManagerImplementation.DhcpInfo.Gateway;
            // The bytes come out low byte first whatever the platform's endianness, which is the
            // octet order Android uses. For example, 0x0101A8C0 gives C0 A8 01 01, that is
            // 192.168.1.1.
            var ipBytes = BitConverter.GetBytes(address);
            if (!BitConverter.IsLittleEndian)
                System.Array.Reverse(ipBytes);
            
            return InetAddress.GetByAddress(ipBytes)?.HostAddress;
        }

        /// <summary>
        /// Returns null when Wi-Fi is off. The IP fields stay null when no DHCP information is
        /// available.
        /// </summary>
        public virtual WifiSettings GetWifiSettings()
        {
            if (!WiFiManagerImplementation.IsWifiEnabled)
                return null;

            var result = new WifiSettings()
            {
                SSID = WiFiManagerImplementation.ConnectionInfo?.SSID?.Trim('"'),
            };

            if (WiFiManagerImplementation.DhcpInfo != null)
            {
                result.IpGate = FormatIp(WiFiManagerImplementation.DhcpInfo.Gateway)?.ToString();
                result.IpAddress = FormatIp(WiFiManagerImplementation.DhcpInfo.IpAddress)?.ToString();
                // The mask is derived from the device's own address via its network interface, not
                // read from the DHCP data.
                result.IpMask = ConvertToMask(WiFiManagerImplementation.DhcpInfo.IpAddress)?.ToString();
            }

            return result;
        }

        /// <summary>
        /// Turns an Android packed address into an IPAddress with the octets in the correct order.
        /// </summary>
        protected virtual IPAddress FormatIp(long address)
        {
            // Masking to 32 bits keeps an int whose last octet is 128 or more from turning into a
            // negative number. IPAddress parses a plain number most significant byte first, so
            // 16885952 (0x0101A8C0) first reads as 1.1.168.192.
            if (!IPAddress.TryParse((address & 0xFFFFFFFFL).ToString(), out var ipAddress))
                return null;
            var ipBytes = ipAddress.GetAddressBytes();
            if (BitConverter.IsLittleEndian)
                System.Array.Reverse(ipBytes);
            return new IPAddress(ipBytes);
        }

        /// <summary>
        /// Returns null if the address does not resolve, no interface owns it, or the interface
        /// lists no addresses. Only Java I/O exceptions are caught and logged.
        /// </summary>
        protected virtual IPAddress ConvertToMask(int addr)
        {
            try
            {
                var inet = InetAddress.GetByName(FormatIp(addr)?.ToString());
                if (inet == null) return null;
                // When the interface has several addresses, the smallest prefix length is used.
                var netPrefix = NetworkInterface.GetByInetAddress(inet)?.InterfaceAddresses
                    ?.OrderBy(d => d.NetworkPrefixLength).FirstOrDefault()?.NetworkPrefixLength;
                if (!netPrefix.HasValue) return null;
                var mask = GetIPv4LocalNetMask(inet, netPrefix.Value)?.GetAddress();
                return mask == null ? null : new IPAddress(mask);
            }
            catch (Java.IO.IOException e)
            {
                Log.Error(e, nameof(ConvertToMask));
                return null;
            }
        }
        
        /// <summary>
        /// Releasing first ensures this service holds at most one lock at a time.
        /// </summary>
        protected virtual void AcquireWifiLock()
        {
            ReleaseWifiLock();

            WifiLock = WiFiManagerImplementation.CreateWifiLock(WifiMode.FullHighPerf, WifiLockKey);
            WifiLock?.Acquire();
        }

        protected virtual void ReleaseWifiLock()
        {
            // A lock that exists but is not held keeps its reference until AcquireWifiLock
            // replaces it.
            if (WifiLock is { IsHeld: true })
            {
                WifiLock.Release();
                WifiLock = null;
            }
        }
        
        /// <summary>
        /// Builds the mask by arithmetic right shifts of the sign bit, which fill with ones. For
        /// prefix 24 it shifts 23 times to 0xFFFFFF00, giving 255.255.255.0. A prefix of 0 or 1
        /// makes no shift and gives 128.0.0.0.
        /// </summary>
        public static InetAddress GetIPv4LocalNetMask(InetAddress ip, int netPrefix)
        {
            var shiftby = int.MinValue;
            for (var i = netPrefix - 1; i > 0; i--)
                shiftby >>= 1;

            // In C#, shifts bind tighter than &, so each term takes one byte, most significant
            // first.
            return InetAddress.GetByName(Java.Lang.Integer.ToString(shiftby >> 24 & 255) + "." +
                                   Java.Lang.Integer.ToString(shiftby >> 16 & 255) + "." +
                                   Java.Lang.Integer.ToString(shiftby >> 8 & 255) + "." +
                                   Java.Lang.Integer.ToString(shiftby & 255));
        }
        
        /// <summary>
        /// Completes one scan task and then detaches itself from the application context.
        /// </summary>
        public class WifiBroadcastReceiver : BroadcastReceiver
        {
            private readonly TaskCompletionSource<List<WifiNetwork>> _taskCompletionSource;
            private readonly WifiManager _wifiManager;

            public WifiBroadcastReceiver(TaskCompletionSource<List<WifiNetwork>> taskCompletionSource, WifiManager wifiManager)
            {
                _taskCompletionSource = taskCompletionSource;
                _wifiManager = wifiManager;
            }
            
            public override void OnReceive(Context context, Intent intent)
            {
                // Broadcasts with any other action are ignored, and the receiver stays registered.
                if (intent.Action.Equals(WifiManager.ScanResultsAvailableAction))
                {
                    var result = _wifiManager.ScanResults?.ToList();
                    if (result != null)
                    {
                        // TrySetResult leaves an already completed task unchanged. The signal is
                        // placed on a ten-step scale from 0 to 9.
                        _taskCompletionSource.TrySetResult(result.Select(x => new WifiNetwork
                        {
                            SSID = x.Ssid,
                            Signal = WifiManager.CalculateSignalLevel(x.Level, 10),
                            Password = AndroidHelpers.IsWiFiProtected(x),
                            Security = AndroidHelpers.GetWiFiSecurity(x)
                        }).ToList());
                    }
                    // Unregisters after a scan-results broadcast, whether or not the results list
                    // was present.
                    CrossCurrentActivity.Current.AppContext.UnregisterReceiver(this);
                }
            }
        }
    }
}
