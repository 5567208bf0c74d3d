// Stand-in for XamBasePacket (not served here): builds HttpClients from IHttpClientOptions (base address, handler, per-request bearer token).
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using XamBasePacket.Interfaces.Api;

namespace XamBasePacket.Services.Api
{
    public class HttpClientProvider : IHttpClientProvider
    {
        private readonly HttpMessageHandler _sharedHandler = new SocketsHttpHandler();

        public virtual HttpClient GetHttpClient(IHttpClientOptions options)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            HttpMessageHandler handler = options.MessageHandler ?? _sharedHandler;
            if (options.AuthTokenFunction != null)
                handler = new BearerTokenHandler(options.AuthTokenFunction, handler);

            var client = new HttpClient(handler, disposeHandler: false);
            if (options.BaseAddress != null)
                client.BaseAddress = options.BaseAddress;
            return client;
        }

        private sealed class BearerTokenHandler : DelegatingHandler
        {
            private readonly Func<HttpRequestMessage, Task<string>> _getToken;

            public BearerTokenHandler(Func<HttpRequestMessage, Task<string>> getToken, HttpMessageHandler inner)
                : base(inner)
            {
                _getToken = getToken;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var token = await _getToken(request).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(token))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
