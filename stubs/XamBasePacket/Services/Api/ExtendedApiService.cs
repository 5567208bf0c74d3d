// Stand-in for XamBasePacket (not served here): creates Refit clients of TApi over HttpClients from an IHttpClientProvider.
using System;
using Fusillade;
using Refit;
using XamBasePacket.Interfaces.Api;
using XamBasePacket.Services.Api.shared;

namespace XamBasePacket.Services.Api
{
    public class ExtendedApiService<TApi> : IExtendedApiService<TApi>
    {
        // The app's request/response models carry Newtonsoft [JsonProperty] names.
        private static readonly RefitSettings Settings = new RefitSettings(new NewtonsoftJsonContentSerializer());

        private readonly IHttpClientProvider _clientProvider;

        public ExtendedApiService(IHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
        }

        public TApi GetApi()
        {
            return CreateClient(new HttpClientOptions());
        }

        public TApi GetApi(Priority priority)
        {
            return CreateClient(new HttpClientOptions { Priority = priority });
        }

        public TApi GetApi(IHttpClientOptions options)
        {
            return CreateClient(options ?? new HttpClientOptions());
        }

        /// <summary>A new client per call, so a changed base address or token is picked up.</summary>
        protected virtual TApi CreateClient(IHttpClientOptions options)
        {
            var httpClient = _clientProvider.GetHttpClient(options);
            return RestService.For<TApi>(httpClient, Settings);
        }
    }
}
