/*
 * Stores app preferences in a key-value storage service, with each entry keyed by its property's
 * name and a default returned when the key is absent. The access token, cloud email, cloud
 * password and stored limits go to the secure store instead. The culture setter persists only the
 * two-letter language name, then applies the culture to the thread defaults and to three resource
 * classes. WifiSettings is kept only in a static field and is never written to storage.
 * ClearCloudCredentials resets the cloud preferences and removes the secure credential entries
 * together.
 */
using System.Globalization;
using System.Threading.Tasks;
using ControllerApp.Constants;
using ControllerApp.Extensions;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.Services.LimitsImplementation;
using ControllerSubModule.Resources;

namespace ControllerApp.Services.Storage
{
    public class AppSettingsService : IAppSettingsService
    {
        private readonly IStorageService _storageService;
        private readonly ISecureStorageService _secureStorage;

        public AppSettingsService(IStorageService storageService, ISecureStorageService secureStorageService)
        {
            _storageService = storageService;
            _secureStorage = secureStorageService;
        }

        public int CloudPort
        {
            get => _storageService.Get(nameof(CloudPort), 0);
            set => _storageService.Set(nameof(CloudPort), value);
        }

        /// <summary>
        /// The uint is widened to long on write so every uint value fits. For example, 4000000000
        /// is above int's 2147483647, is stored as that long, and casts back unchanged on read.
        /// </summary>
        public uint ControllerAccessKey
        {
            get => (uint)_storageService.Get(nameof(ControllerAccessKey), 0L);
            set => _storageService.Set(nameof(ControllerAccessKey), (long)value);
        }

        public string? WebApiUrl
        {
            get => _storageService.Get(nameof(WebApiUrl), "https://controller-cloud.example");
            set => _storageService.Set(nameof(WebApiUrl), value);
        }

        public bool IsCloud
        {
            get => _storageService.Get(nameof(IsCloud), false);
            set => _storageService.Set(nameof(IsCloud), value);
        }

        public string? CloudIp
        {
            get => _storageService.Get<string>(nameof(CloudIp));
            set => _storageService.Set(nameof(CloudIp), value);
        }

        public int CloudId
        {
            get => _storageService.Get(nameof(CloudId), 0);
            set => _storageService.Set(nameof(CloudId), value);
        }

        public bool LoginPrivacyShown
        {
            get => _storageService.Get(nameof(LoginPrivacyShown), false);
            set => _storageService.Set(nameof(LoginPrivacyShown), value);
        }

        /// <summary>
        /// Only the two-letter name is stored, so the region is lost. Setting de-AT stores de, and
        /// the getter then builds a new neutral de culture on each call. With nothing stored, the
        /// fallback is the current UI culture if it is supported, otherwise the app default
        /// culture.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get => new CultureInfo(_storageService.Get(nameof(CurrentCulture),
                CultureInfo.CurrentUICulture.IsSupportedLang()
                    ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName
                    : Constants.Constants.DefaultCulture.TwoLetterISOLanguageName));
            set
            {
                // A null or unsupported culture is replaced, not rejected. The replacement is the
                // thread default UI culture if that is supported, otherwise the app default, and
                // it is then persisted and applied exactly like a valid value.
                if (value == null || !value.IsSupportedLang())
                {
                    _storageService.Remove(nameof(CurrentCulture));
                    var notDefault = CultureInfo.DefaultThreadCurrentUICulture.IsSupportedLang();
                    var cultureInfo = notDefault ? CultureInfo.DefaultThreadCurrentUICulture : Constants.Constants.DefaultCulture;
                    _storageService.Set(nameof(CurrentCulture), cultureInfo.TwoLetterISOLanguageName);
                    // The chained assignment gives the current thread and all threads started
                    // later the same culture, so formatting and UI lookups agree.
                    CultureInfo.CurrentUICulture =
                        CultureInfo.CurrentCulture =
                            CultureInfo.DefaultThreadCurrentCulture =
                                CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
                    // The resource classes get the culture explicitly, so their string lookups
                    // follow the chosen language.
                    AppResource.Culture =
                        ErrorResource.Culture =
                            ValidationResource.Culture = cultureInfo;
                    return;
                }

                _storageService.Set(nameof(CurrentCulture), value.TwoLetterISOLanguageName);
                CultureInfo.CurrentUICulture =
                    CultureInfo.CurrentCulture =
                        CultureInfo.DefaultThreadCurrentCulture =
                            CultureInfo.DefaultThreadCurrentUICulture = value;
                AppResource.Culture =
                    ErrorResource.Culture =
                        ValidationResource.Culture = value;
            }
        }

        public bool CardProtection
        {
            get => _storageService.Get(nameof(CardProtection), false);
            set => _storageService.Set(nameof(CardProtection), value);
        }

        public OnlineEventsSettings? OnlineEventsSettings
        {
            get => _storageService.Get<OnlineEventsSettings>(nameof(OnlineEventsSettings));
            set => _storageService.Set(nameof(OnlineEventsSettings), value);
        }

        public string? TimeFormat
        {
            get => _storageService.Get(nameof(TimeFormat), "HH:mm");
            set => _storageService.Set(nameof(TimeFormat), value);
        }

        public string? DateFormat
        {
            get => _storageService.Get(nameof(DateFormat), "dd.MM.yyyy");
            set => _storageService.Set(nameof(DateFormat), value);
        }

        public int? KeyAssignControlPointSavedId
        {
            // Storage holds a plain int, so -1 stands for null. A real id of -1 therefore cannot
            // be kept and reads back as null.
            get => _storageService.Get(nameof(KeyAssignControlPointSavedId), -1) switch
            {
                -1 => null,
                var saved => saved
            };
            set => _storageService.Set(nameof(KeyAssignControlPointSavedId), value ?? -1);
        }

        /// <summary>
        /// These are the key names for the secure-store entries, kept apart from the plain
        /// preference keys.
        /// </summary>
        private const string AccessToken = nameof(AccessToken);
        private const string CloudEmail = nameof(CloudEmail);
        private const string CloudPassword = nameof(CloudPassword);
        private const string StoredLimits = nameof(StoredLimits);

        /// <summary>
        /// The field is static, so every instance shares one value. It is lost when the process
        /// ends, because nothing persists it.
        /// </summary>
        private static WifiSettings? _wifiSettings;
        public WifiSettings? WifiSettings
        {
            get => _wifiSettings;
            set => _wifiSettings = value;
        }

        /// <summary>
        /// Email is a cached copy, set by GetCloudEmail and SetCloudEmail and cleared by
        /// ClearCloudCredentials. It stays null until one of these runs.
        /// </summary>
        public string? Email { get; private set; }

        public async Task<string> GetAccessToken() => await _secureStorage.GetAsync<string>(AccessToken);
        public async Task SetAccessToken(string value) => await _secureStorage.SetAsync(AccessToken, value);

        public async Task<string> GetCloudEmail()
        {
            var email = await _secureStorage.GetAsync<string>(CloudEmail);
            // The value read from the secure store also refreshes the cached Email before it is
            // returned.
            return Email = email;
        }

        public async Task SetCloudEmail(string value)
        {
            Email = value;
            await _secureStorage.SetAsync(CloudEmail, value);
        }

        public async Task<string> GetCloudPassword() => await _secureStorage.GetAsync<string>(CloudPassword);
        public async Task SetCloudPassword(string value) => await _secureStorage.SetAsync(CloudPassword, value);
        /// <summary>
        /// The plain cloud settings return to their defaults and the three secure entries are
        /// removed. Stored limits and the other preferences are left untouched.
        /// </summary>
        public async Task ClearCloudCredentials()
        {
            CloudPort = 0;
            CloudIp = null;
            CloudId = 0;
            await _secureStorage.Remove(AccessToken);
            await _secureStorage.Remove(CloudEmail);
            await _secureStorage.Remove(CloudPassword);
            Email = null;
            IsCloud = false;
        }

        /// <summary>
        /// Limits are kept in the secure store under their own key and read back as the
        /// EvvirenLimitsOptions type.
        /// </summary>
        public async Task<EvvirenLimitsOptions?> GetStoredLimits() => await _secureStorage.GetAsync<EvvirenLimitsOptions>(StoredLimits);
        public async Task SetStoredLimits(EvvirenLimitsOptions value) => await _secureStorage.SetAsync(StoredLimits, value);
    }
}
