/*
 * Creates the typed IEvvirenApi client. If the caller set no base address, it uses the web API URL
 * from app settings. If the caller set neither a message handler nor a token function, it adds an
 * access-token callback.
 */
using ControllerApp.Interfaces.Storage;
using ControllerSubModule.WebApi;
using XamBasePacket.Interfaces.Api;
using XamBasePacket.Services.Api;

namespace ControllerApp.Services.WebApi
{
    public class EvvirenApiService : ExtendedApiService<IEvvirenApi>
    {
        private readonly IAppSettingsService _appSettingsService;

        public EvvirenApiService(IAppSettingsService appSettingsService, IHttpClientProvider clientProvider)
            : base(clientProvider)
        {
            _appSettingsService = appSettingsService;
        }

        protected override IEvvirenApi CreateClient(IHttpClientOptions options)
        {
            // new Uri throws if the WebApiUrl setting is not a valid absolute URI.
            if (options.BaseAddress == null)
                options.BaseAddress = new System.Uri(_appSettingsService.WebApiUrl);

            // A handler or token function supplied by the caller is left in place. The added
            // lambda ignores the message and asks settings for the token each time it is invoked.
            if (options.MessageHandler == null && options.AuthTokenFunction == null)
                options.AuthTokenFunction = message => _appSettingsService.GetAccessToken();

            return base.CreateClient(options);
        }
    }
}
