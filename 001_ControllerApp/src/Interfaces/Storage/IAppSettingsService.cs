/*
 * Declares app settings. Culture, online-event and WiFi settings, cloud IP, port, id and mode
 * flag, web API URL, date and time formats, card protection and a saved control point id are plain
 * properties. The access token, cloud email and password, and stored limits go through async get
 * and set methods instead, and a separate method clears the cloud credentials.
 */
using ControllerApp.Models;
using ControllerApp.Services.LimitsImplementation;
using System.Globalization;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces.Storage
{
    public interface IAppSettingsService
    {
        bool LoginPrivacyShown { get; set; }
        CultureInfo CurrentCulture { get; set; }
        
        OnlineEventsSettings OnlineEventsSettings { get; set; }
        
        string CloudIp { get; set; }
        int CloudPort { get; set; }
        
        uint ControllerAccessKey { get; set; }
        bool IsCloud { get; set; }
        string WebApiUrl { get; set; }
        int CloudId { get; set; }
        
        string DateFormat { get; set; }
        string TimeFormat { get; set; }
        
        bool CardProtection { get; set; }
        int? KeyAssignControlPointSavedId { get; set; }
        
        WifiSettings WifiSettings { get; set; }

        /// <summary>
        /// Read-only, unlike the async GetCloudEmail and SetCloudEmail pair.
        /// </summary>
        string Email { get; }
        

        Task<string> GetAccessToken();
        Task SetAccessToken(string value);
        
        Task<string> GetCloudEmail();
        Task SetCloudEmail(string value);
        
        Task<string> GetCloudPassword();
        Task SetCloudPassword(string value);
        Task ClearCloudCredentials();
        
        Task<EvvirenLimitsOptions> GetStoredLimits();
        Task SetStoredLimits(EvvirenLimitsOptions value);
        

    }
}
