/*
 * Declares device WiFi operations: scanning networks, connecting by SSID and password with
 * security defaulting to Open, disconnecting, and reading the gateway address and WiFi settings.
 */
using System.Collections.Generic;
using ControllerApp.Models;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    public interface IWifiService
    {
        Task<List<WifiNetwork>> GetWifiNetworks();
        Task<ConnectResult> ConnectToWiFi(string ssid, string password, WiFiSecurity wifiSecurity = WiFiSecurity.Open);
        string GetGatewayAddress();
        bool Disconnect(string ssid);
        WifiSettings GetWifiSettings();
    }
}
