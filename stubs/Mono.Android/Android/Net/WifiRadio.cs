// Stand-in for the phone's Wi-Fi radio (Android cannot run here): the networks in the air, the one joined, and the gateway (this machine, or the joined network's own), read from a JSON settings file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace Android.Net.Wifi
{
    internal sealed class WifiRadio
    {
        internal sealed class Settings
        {
            public string Gateway { get; set; } = "127.0.0.1";
            public string PhoneIp { get; set; } = "127.0.0.1";
            public string Connected { get; set; }
            public bool Enabled { get; set; } = true;
            public List<AirNetwork> Networks { get; set; } = new List<AirNetwork>();
        }

        internal sealed class AirNetwork
        {
            public string Ssid { get; set; }
            public int Level { get; set; } = -60;
            public string Capabilities { get; set; } = "[ESS]";
            public string Password { get; set; }
            // Where this network's gateway is; null = the top-level one.
            public string Gateway { get; set; }
        }

        public static WifiRadio Instance { get; } = new WifiRadio();

        private readonly object _gate = new object();
        private string _loadedPath;
        private Settings _settings;
        private string _connected;

        // Raised with (left SSID, joined SSID) whenever the joined network changes.
        public event Action<string, string> ConnectionChanged;

        // ANDROID_WIFI_SETTINGS if set, else wifi.json in the app's data folder.
        public static string SettingsPath =>
            Environment.GetEnvironmentVariable("ANDROID_WIFI_SETTINGS") is { Length: > 0 } path
                ? path
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "wifi.json");

        // Re-reads the file, so the air is as the file says now; a different file starts the radio afresh.
        private Settings Load()
        {
            var path = SettingsPath;
            var settings = File.Exists(path)
                ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }) ?? new Settings()
                : new Settings();
            settings.Networks ??= new List<AirNetwork>();
            if (path != _loadedPath)
            {
                _loadedPath = path;
                _connected = string.IsNullOrEmpty(settings.Connected) ? null : settings.Connected;
            }
            return _settings = settings;
        }

        private Settings Current => _settings ?? Load();

        public bool Enabled
        {
            get { lock (_gate) return Current.Enabled; }
        }

        public string Connected
        {
            get { lock (_gate) return Current.Enabled ? _connected : null; }
        }

        public IPAddress Gateway
        {
            get { lock (_gate) return IPAddress.Parse(Current.Networks.FirstOrDefault(n => n.Ssid == _connected)?.Gateway ?? Current.Gateway ?? "127.0.0.1"); }
        }

        public IPAddress PhoneIp
        {
            get { lock (_gate) return IPAddress.Parse(Current.PhoneIp ?? "127.0.0.1"); }
        }

        public List<AirNetwork> Scan()
        {
            lock (_gate) return Load().Networks.ToList();
        }

        // Associates with the network if it is in the air and accepts the password (an open one takes any).
        public bool Join(string ssid, string password)
        {
            string left;
            lock (_gate)
            {
                var settings = Load();
                if (!settings.Enabled) return false;
                var network = settings.Networks.FirstOrDefault(n => n.Ssid == ssid);
                if (network == null) return false;
                if (!string.IsNullOrEmpty(network.Password) && network.Password != password) return false;
                left = _connected;
                _connected = ssid;
            }
            if (left != ssid) ConnectionChanged?.Invoke(left, ssid);
            return true;
        }

        // Goes back to a network joined before (its credentials are saved), or to none.
        public void Return(string ssid)
        {
            string left;
            lock (_gate)
            {
                left = _connected;
                _connected = ssid;
            }
            if (left != ssid) ConnectionChanged?.Invoke(left, ssid);
        }
    }
}
