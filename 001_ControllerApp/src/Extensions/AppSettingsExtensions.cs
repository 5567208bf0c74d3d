/*
 * Copies the cloud connection settings, access token, remote user id and controller key from a
 * login response into the app settings service, and checks whether a culture's language is one the
 * app supports.
 */
using ControllerApp.Constants;
using ControllerApp.Interfaces.Storage;
using ControllerSubModule.Models;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using XamBasePacket.Bases;

namespace ControllerApp.Extensions
{
    public static class AppSettingsExtensions
    {
        /// <summary>
        /// Matches only on the two-letter language code, so a regional culture such as "en-GB"
        /// counts as supported when any supported culture shares "en". A null culture returns
        /// false.
        /// </summary>
        public static bool IsSupportedLang(this CultureInfo info)
        {
            if (info == null)
            {
                return false;
            }

            return Constants.Constants.SupportedCultures.Any(x => x.TwoLetterISOLanguageName == info.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Save Access token with login
        /// </summary>
        public static async Task SaveCredentials(this IAppSettingsService appSettingsService,
            IResponse<WebApiData<UserResponse>> response)
        {
            // A missing port is stored as 0, while a missing cloud IP is stored as null.
            appSettingsService.CloudPort = response.Content.Data?.Settings?.Port ?? 0;
            appSettingsService.CloudIp = response.Content.Data?.Settings?.CloudIp;
            // The token is set through an awaited call, and the cloud id is written only after it
            // completes. A missing remote id is stored as 0.
            await appSettingsService.SetAccessToken(response.Content.Data?.User?.Token);
            appSettingsService.CloudId = response.Content?.Data?.User?.RemoteId ?? 0;
            // The controller key is replaced only when the response reports its status as true.
            // Otherwise the previously saved key stays in place.
            if (response.Content.Data?.Key?.Status == true)
            {
                appSettingsService.ControllerAccessKey = response.Content.Data.Key.Value;
            }
        }
    }
}
