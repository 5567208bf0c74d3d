/*
 * Supplies the capacity limits for key users, access-right presets, controllers and ViKeys. It
 * prefers values from the web API, then falls back to stored settings, then to built-in defaults.
 * Initialize takes record counts from the caller or counts the database itself, and sends them to
 * the API only in cloud mode. It caches the result in CurrentLimits and persists a successful API
 * answer. GetAsync serves that cache and runs Initialize when the cache is empty. When no counts
 * are passed in, SetContextFactory has to be called before Initialize.
 */
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerSubModule.Logger;
using ControllerSubModule.Models.Evviren;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Serilog;
using XamBasePacket.Bases;
using XamBasePacket.Exceptions;

#pragma warning restore CS0108
namespace ControllerApp.Services.LimitsImplementation;

public class ApiLimitsProvider : IApiEvvirenLimitsProvider
{
    private readonly IWebApiService _webApiService;
    private readonly IAppSettingsService _appSettingsService;
    private readonly ILogger _logger;

    public ApiLimitsProvider(IWebApiService webApiService, IAppSettingsService appSettingsService, ILogger logger)
    {
        _webApiService = webApiService;
        _appSettingsService = appSettingsService;
        _logger = logger;
    }

    /// <summary>
    /// Null until a call to Initialize completes, after which it always holds the API, stored or
    /// default limits, so GetAsync stops calling Initialize.
    /// </summary>
    private IEvvirenLimitsOptions? CurrentLimits { get; set; }

    /// <summary>
    /// Last-resort limits used when neither the API nor the stored settings give a result. The same
    /// instance is handed out each time the fallback is taken.
    /// </summary>
    private readonly IEvvirenLimitsOptions _defaultOptions = new EvvirenLimitsOptions
    {
        KeyUsersCapacity = 2000,
        AccessRightsPresetCapacity = 4,
        ControllersCapacity = 8,
        ViKeysCapacity = 5
    };

    public async Task<IEvvirenLimitsOptions?> GetAsync()
    {
        if (CurrentLimits != null)
            return CurrentLimits;
        await Initialize(); // Если кэша нет, то надо еще раз инициализировать лимитс, чтобы получить часть данных
        return CurrentLimits;
    }

    /// <summary>
    /// Set only through SetContextFactory and used only when Initialize is called without counts.
    /// </summary>
    private IEvvirenDbContextFactory _dataContextFactory;

    public async Task Initialize(LimitsRequest? currentLimits = null)
    {
        IResponse<LimitsResponse>? limits = null;
        try
        {
            _logger.LogEvent("Sarting limits initilization", nameof(ApiLimitsProvider));
            // If the factory was never set, the resulting exception is caught below and the stored
            // or default limits are used instead.
            if (currentLimits == null)
            {
                await using var context = _dataContextFactory.CreateEvvirenDbContext();
                currentLimits = new LimitsRequest
                {
                    Cards = await context.KeyUsers.CountAsync(),
                    Devices = await context.ControlPoints.CountAsync(),
                    Right = await context.KeyUsersAccessRights.CountAsync()
                };
            }

            if (_appSettingsService.IsCloud)
            {
                _logger.LogEvent("Cloud limits request started", nameof(ApiLimitsProvider));
                limits = await _webApiService.GetLimits(currentLimits);
            }
        }
        catch (NoInternetException)
        {
            _logger.LogEvent("Cloud limits NO Internet", nameof(ApiLimitsProvider));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(Initialize));
        }

        // Also reached when the API was not called (not cloud mode) or threw, because limits then
        // stays null. Example: offline with nothing stored yields 2000 key users, 4 presets, 8
        // controllers and 5 ViKeys.
        if (limits is not { Content.Resource: { } } || !limits.IsSuccess || !limits.Content.Status)
        {
            _logger.LogEvent("Cloud limits BAD RESPONSE", nameof(ApiLimitsProvider), limits?.ErrorMessage);
            // This storage call sits outside the try, so a failure here propagates and leaves
            // CurrentLimits as it was.
            var storedLimits = await _appSettingsService.GetStoredLimits();
            CurrentLimits = storedLimits ?? _defaultOptions;
        }
        else
        {
            var apiLimits = new EvvirenLimitsOptions
            {
                ControllersCapacity = limits.Content.Resource.MaxDevices,
                AccessRightsPresetCapacity = limits.Content.Resource.MaxAccessRights,
                ViKeysCapacity = limits.Content.Resource.MaxVirtualKeys,
                KeyUsersCapacity = limits.Content.Resource.MaxCards
            };
            _logger.LogEvent("Cloud limits success", nameof(ApiLimitsProvider), JsonConvert.SerializeObject(apiLimits));
            _logger.LogEvent("Saving limits to storage", nameof(ApiLimitsProvider));
            // Saved before caching, so an exception from storage also leaves CurrentLimits
            // unchanged.
            await _appSettingsService.SetStoredLimits(apiLimits);
            _logger.LogEvent("Saving limits to storage SUCCESS", nameof(ApiLimitsProvider));
            CurrentLimits = apiLimits;
        }

    }
    public void SetContextFactory(IEvvirenDbContextFactory contextFactory)
    {
        _dataContextFactory = contextFactory;
    }
}
