// Stand-in for XamBasePacket (not served here): contracts of the Refit-based REST client layer.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Fusillade;

namespace XamBasePacket.Interfaces.Api
{
    /// <summary>Hands out Refit clients of TApi.</summary>
    public interface IExtendedApiService<TApi>
    {
        TApi GetApi();
        TApi GetApi(Priority priority);
        TApi GetApi(IHttpClientOptions options);
    }

    /// <summary>How to build the HttpClient behind one API client.</summary>
    public interface IHttpClientOptions
    {
        Uri BaseAddress { get; set; }

        /// <summary>Handler to send through; null = the provider's shared handler.</summary>
        HttpMessageHandler MessageHandler { get; set; }

        /// <summary>When set, called per request; a non-empty result is sent as "Authorization: Bearer {token}".</summary>
        Func<HttpRequestMessage, Task<string>> AuthTokenFunction { get; set; }

        Priority Priority { get; set; }
    }

    public interface IHttpClientProvider
    {
        HttpClient GetHttpClient(IHttpClientOptions options);
    }
}
