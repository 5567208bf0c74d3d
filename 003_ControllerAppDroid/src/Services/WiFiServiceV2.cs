using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using ControllerApp.Exceptions;
using ControllerApp.Models;
using ControllerApp.Services;
using Java.Net;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ControllerApp.Droid.Services
{
    /// <summary>
    /// WifiService für Android 10+ (API >= 29).
    /// </summary>
    /// <remarks>
    /// Android >= 10 benötigt <see cref="ConnectivityManager"/> oder <see cref="WifiNetworkSuggestion"/> anstatt
    /// WiFiManager.
    /// </remarks>
    public class WiFiServiceV2 : WifiService
    {
        private TaskCompletionSource<bool> _taskCompletionSource;

        // Android 10 (Q) required ConnectivityManager instead of WifiManager
        private MyNetworkCallback _networkCallback;

        // ReSharper disable once InconsistentNaming
        private ConnectivityManager _connectivityManager;

        private List<WifiNetworkSuggestion> WifiNetworkSuggestions { get; } = new List<WifiNetworkSuggestion>();

        protected ConnectivityManager ConnectivityManagerInstance =>
            // ReSharper disable once PossibleNullReferenceException
            _connectivityManager ??=
                (ConnectivityManager)CrossCurrentActivity.Current.AppContext.GetSystemService(Context
                    .ConnectivityService);

        private TimeSpan NetworkRequestTimeout =>
            Build.VERSION.SdkInt >= BuildVersionCodes.Q ? TimeSpan.FromSeconds(120) : TimeSpan.FromSeconds(60);

        /// <summary>
        /// Below Android Q the base WifiManager path joins the network, then ForceConnection binds
        /// the process to Wi-Fi. From Q on, only a WifiNetworkSpecifier request is used.
        /// </summary>
        public override async Task<ConnectResult> ConnectToWiFi(string ssid, string password,
            WiFiSecurity wifiSecurity = WiFiSecurity.Open)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.Q)
            {
                var connectionResult = await base.ConnectToWiFi(ssid, password, wifiSecurity);

                if (!connectionResult.IsSuccess) return connectionResult;

                var success = await ForceConnection(TransportType.Wifi);

                connectionResult.IsSuccess = success;

                return connectionResult;
            }

            try
            {
                // A permission failure surfaces here as a ConnectivityServiceException from the
                // awaited task. The catch below then releases the Wi-Fi lock and returns a -1
                // failure.
                var connectResult = await NetworkSpecifier(ssid, password, wifiSecurity);

                if (connectResult.IsSuccess)
                    AcquireWifiLock();

                return connectResult;
            }
            catch (Exception e)
            {
                ReleaseWifiLock();

                return ConnectResult.Failure(-1, e);
            }
        }

        public override bool Disconnect(int? networkIdToClear = null)
        {
            // The callback is unregistered before unbinding. From Q on, unregistering is what
            // releases the specifier request, so there is nothing to remove through the base
            // class.
            UnregisterFromNetworkCallback(ConnectivityManagerInstance);
            UnbindFromNetwork();

            return Build.VERSION.SdkInt >= BuildVersionCodes.Q || base.Disconnect(networkIdToClear);
        }

        public override bool Disconnect(string ssid)
        {
            // Same teardown order as the overload above.
            UnregisterFromNetworkCallback(ConnectivityManagerInstance);
            UnbindFromNetwork();

            return Build.VERSION.SdkInt >= BuildVersionCodes.Q || base.Disconnect(ssid);
        }

        /// <summary>
        /// Verbindet mit dem WLAN unter Verwendung einer <see cref="WifiNetworkSpecifier"/>.
        /// </summary>
        /// <remarks>Unterstützt Android Q+.</remarks>
        /// <param name="ssid">Der ssid (SSID) des WiFi-Netzwerks.</param>
        /// <param name="password">(Optional)Das Passwort des WiFi-Netzwerks.</param>
        /// <param name="wifiSecurity">Der Sicherheitsmodus des Netzwerks.</param>
        /// <returns>True wenn verbunden, false falls nicht verbunden.</returns>
        private async Task<ConnectResult> NetworkSpecifier(string ssid, string password,
            WiFiSecurity wifiSecurity = WiFiSecurity.Open)
        {
            var builder = new WifiNetworkSpecifier.Builder();

            builder.SetSsid(ssid);

            // Any non-open security mode is sent as WPA2. An empty password builds an open-network
            // specifier.
            if (wifiSecurity != WiFiSecurity.Open && !string.IsNullOrEmpty(password))
                builder.SetWpa2Passphrase(password);

            var specifier = builder.Build();

            return new ConnectResult {IsSuccess = await ForceConnection(TransportType.Wifi, null, specifier)};
        }

        /// <summary>
        /// Verbindet mit dem WLAN unter Verwendung von <see cref="WifiNetworkSuggestion"/>.
        /// </summary>
        /// <remarks>Unterstützt Android Q+.</remarks>
        /// <param name="ssid">Der ssid (SSID) des WiFi-Netzwerks.</param>
        /// <param name="password">(Optional) Das Passwort des WiFi-Netzwerks.</param>
        /// <param name="wifiSecurity">Der Sicherheitsmodus des Netzwerks.</param>
        /// <returns>True wenn verbunden, false falls nicht verbunden.</returns>
        private async Task<ConnectResult> WifiSuggestion(string ssid, string password,
            WiFiSecurity wifiSecurity = WiFiSecurity.Open)
        {
            var builder = new WifiNetworkSuggestion.Builder();

            builder.SetSsid(ssid);

            if (wifiSecurity != WiFiSecurity.Open && !string.IsNullOrEmpty(password))
                builder.SetWpa2Passphrase(password);

            var wifiNetworkSuggestion = builder.Build();

            // Only a new suggestion triggers a resubmit. The whole accumulated list is passed each
            // time.
            if (!WifiNetworkSuggestions.Contains(wifiNetworkSuggestion))
            {
                WifiNetworkSuggestions.Add(wifiNetworkSuggestion);

                if (WiFiManagerImplementation.AddNetworkSuggestions(WifiNetworkSuggestions) !=
                    NetworkStatus.SuggestionsSuccess)
                    return ConnectResult.Failure(-1, null);
            }

            // Completed only by the post-connection broadcast or by the 15 s timeout, which yields
            // false.
            _taskCompletionSource = new TaskCompletionSource<bool>();
            
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(15));

            await using (cts.Token.Register(() => { _taskCompletionSource.TrySetResult(false); }))
            {
                // Warte auf Ausführung/TrySetResult durch BroadcastReceiver.
                // INFO: Wird der BroadcastReceiver nicht registriert, kann nicht auf die Verbindung gewartet
                // wird. Es kann keine Aussage getätigt werden, ob die Verbindung erfolgreich aufgebaut wurde.
                var filter = new IntentFilter(WifiManager.ActionWifiNetworkSuggestionPostConnection);
                // ReSharper disable once PossibleNullReferenceException
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RegisterReceiver(
                    new SuggestionBroadcastReceiver(this), filter);

                var result = new ConnectResult();

                result.IsSuccess = await _taskCompletionSource.Task;

                return result;
            }
        }

        /// <summary>
        /// Prüft, ob zu einem bestimmten Transport-Typen verbunden ist.<br/>
        /// Zwangsverbindung mit Transport-Typen.<br/>
        /// <br/><br/>
        /// Source: https://stackoverflow.com/a/50345709
        /// Passing null as a network specifier to <see cref="ConnectivityManager.RequestNetwork"/>
        /// will make the request automatically select a Wi-Fi network that we don't want it to
        /// select. Specifying a network specifier will make the request stick to the network
        /// specified. Thus we need to create a network specifier for Wi-Fi by using
        /// WifiNetworkSpecifier.Builder.
        /// </summary>
        /// <remarks>
        /// <see cref="WifiNetworkSpecifier"/> wurde in Android Q (API 29) eingeführt.
        /// </remarks>
        /// <param name="transport">Prüft, ob zu einem bestimmten Transport-Typen verbunden ist.</param>
        /// <param name="capabilities">Die zu verwendeten Fähigkeiten.</param>
        /// <param name="networkSpecifier">
        /// Der Netzwerk-Spezifizierer an NetworkRequest.Builder übergeben, bevor das
        /// Anforderungsobjekt erstellt wird.
        /// </param>
        /// <returns>True, wenn erfolgreich verbunden.</returns>
        private async Task<bool> ForceConnection(TransportType transport, NetCapability[] capabilities = null, NetworkSpecifier networkSpecifier = null)
        {
            // Each attempt gets a fresh source. Callbacks complete whichever source is current
            // when they fire.
            _taskCompletionSource = new TaskCompletionSource<bool>();

            var networkRequestWait = NetworkRequestTimeout;

            // The backstop is 5 s longer than the request timeout, so from API 26 on the system
            // normally reports OnUnavailable first. That is 125 s from Q on and 65 s below.
            using var cts = new CancellationTokenSource(networkRequestWait.Add(TimeSpan.FromSeconds(5)));

            await using (cts.Token.Register(() => { _taskCompletionSource.TrySetResult(false); }))
            {
                // Below Lollipop no request is made, so only the timeout completes the task, with
                // false.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    try
                    {
                        var requestBuilder = new NetworkRequest.Builder();

                        if (capabilities != null)
                            foreach (var capability in capabilities)
                                requestBuilder.AddCapability(capability);

                        requestBuilder.AddTransportType(transport);

                        // Without a specifier the system may choose any Wi-Fi network. With one,
                        // the request stays on the specified network.
                        if (networkSpecifier != null)
                            requestBuilder.SetNetworkSpecifier(networkSpecifier);

                        _networkCallback = new MyNetworkCallback(this);

                        // ReSharper disable once PossibleNullReferenceException
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            ConnectivityManagerInstance.RequestNetwork(requestBuilder.Build(), _networkCallback,
                                (int)NetworkRequestTimeout.TotalMilliseconds);
                        else
                            ConnectivityManagerInstance.RequestNetwork(requestBuilder.Build(), _networkCallback);
                    }
                    catch (Java.Lang.SecurityException e)
                    {
                        // Stored on the task instead of thrown, so the exception reaches the
                        // caller through the await below.
                        _taskCompletionSource.TrySetException(new ConnectivityServiceException(
                            "Permission exception", e));
                    }
                }

                var success = await _taskCompletionSource.Task;

                // A failed or timed-out request must not leave the callback registered.
                if (!success)
                    UnregisterFromNetworkCallback(ConnectivityManagerInstance);

                return success;
            }
        }

        /// <summary>
        /// Ruft eine vorhandene, vom <see cref="WifiManager"/> konfigurierte Netzwerk-ID ab.
        /// </summary>
        /// <param name="wifiManager"><see cref="WifiManager"/></param>
        /// <param name="ssid">Der zu ermittelnde ssid (SSID).</param>
        /// <returns>-1, falls die Netzwerk-ID nicht bestimmt werden konnte, andernfalls die Netzwerk-ID.</returns>
        protected override int GetExistingNetworkId(WifiManager wifiManager, string ssid)
        {
            // From Q on, no WifiManager configuration is looked up. -1 means no existing network
            // ID.
            return Build.VERSION.SdkInt >= BuildVersionCodes.Q ? -1 : base.GetExistingNetworkId(wifiManager, ssid);
        }

        /// <summary>
        /// Verbindung zurücksetzen.
        /// </summary>
        private void UnbindFromNetwork()
        {
            ReleaseWifiLock();

            // Passing null removes the process binding. BindProcessToNetwork replaces the older
            // static call from M on.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                ConnectivityManagerInstance.BindProcessToNetwork(null);
            else
                ConnectivityManager.SetProcessDefaultNetwork(null);
        }

        private void UnregisterFromNetworkCallback(ConnectivityManager connectivityManager)
        {
            // Nulling the field afterwards makes repeated calls no-ops.
            if (_networkCallback == null) return;

            try
            {
                // Android throws IllegalArgumentException for a callback that is not registered,
                // for example after a timeout already removed it.
                connectivityManager.UnregisterNetworkCallback(_networkCallback);
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                // ignored
            }

            _networkCallback = null;
        }

        /// <summary>
        /// Stores the available network, binds the process to it after a delay and completes the
        /// pending connect task. On loss or unavailability it completes the task with false and
        /// disconnects.
        /// </summary>
        private class MyNetworkCallback : ConnectivityManager.NetworkCallback
        {
            private readonly WiFiServiceV2 _connectivityService;
            /// <summary>
            /// Serializes access to _bindNetwork between system callbacks and the delayed bind
            /// task.
            /// </summary>
            private readonly object _networkLocker = new();

            private CancellationTokenSource _cts = new();
            private Network _bindNetwork;

            public MyNetworkCallback(WiFiServiceV2 connectivityService)
            {
                _connectivityService = connectivityService;
            }

            public override void OnAvailable(Network network)
            {
                try
                {
                    base.OnAvailable(network);
                    // Caught and logged rather than thrown back into the system callback.
                    PerformNetworkAction(delegate(ref Network item) { item = network; });


                    // A hack to check the network continuously if target
                    // won't response to some commands like binding socket
                    _cts ??= new CancellationTokenSource();
                    // Fire-and-forget. OnAvailable returns immediately and the bind happens 2 s
                    // later unless OnLost/OnUnavailable cancels it first.
                    EnsureNetworkConnected(_cts.Token).ConfigureAwait(false);
                }
                catch (NullReferenceException e)
                {
                    Serilog.Log.Logger.Error(e, "MyNetworkCallback - OnAvailable");
                }
            }

            private async Task EnsureNetworkConnected(CancellationToken token)
            {
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(2), token);
                    // Covers a cancel that races the end of the delay.
                    if (token.IsCancellationRequested)
                        return;

                    PerformNetworkAction(SetNetwork);
                }
                catch (OperationCanceledException)
                {
                    // ignored
                }
            }

            public override void OnLost(Network network)
            {
                base.OnLost(network);
                ClearNetwork();
            }

            public override void OnUnavailable()
            {
                base.OnUnavailable();
                ClearNetwork();
            }

            private void ClearNetwork()
            {
                if (_cts != null)
                {
                    _cts.Cancel();
                    _cts.Dispose();
                    _cts = null;
                }

                PerformNetworkAction(ClearNetwork);
            }

            private void SetNetwork(ref Network item)
            {
                // Null when the network was cleared during the delay, so a lost network is never
                // bound.
                if (item == null)
                    return;

                // The pending connect result becomes the outcome of the bind call.
                _connectivityService?._taskCompletionSource?.TrySetResult(Build.VERSION.SdkInt >= BuildVersionCodes.M
                    ? _connectivityService.ConnectivityManagerInstance.BindProcessToNetwork(item)
                    : ConnectivityManager.SetProcessDefaultNetwork(item));
            }

            private void ClearNetwork(ref Network item)
            {
                item = null;

                // Has no effect if the task already completed with true. Disconnect then
                // unregisters this callback and unbinds the process, which is how network loss
                // tears down the connection.
                _connectivityService?._taskCompletionSource.TrySetResult(false);
                _connectivityService?.Disconnect();
            }

            /// <summary>
            /// Passes the field by ref so the action can read and replace it while the lock is
            /// held.
            /// </summary>
            private void PerformNetworkAction(ActionRef<Network> network)
            {
                lock (_networkLocker)
                {
                    network?.Invoke(ref _bindNetwork);
                }
            }

            private delegate void ActionRef<T>(ref T item);
        }

        /// <summary>
        /// Empfängt einen Broadcast, wenn eine WLAN-Netzwerkverbindung hergestellt wird.
        /// </summary>
        private class SuggestionBroadcastReceiver : BroadcastReceiver
        {
            private readonly WiFiServiceV2 _connectivityService;

            public SuggestionBroadcastReceiver(WiFiServiceV2 connectivityService)
            {
                _connectivityService = connectivityService;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                // Ignores any other action delivered to this receiver.
                if (intent.Action != WifiManager.ActionWifiNetworkSuggestionPostConnection) return;

                _connectivityService._taskCompletionSource.TrySetResult(true);
            }
        }
    }
}
