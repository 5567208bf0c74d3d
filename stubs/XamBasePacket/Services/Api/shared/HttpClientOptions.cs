// Stand-in for XamBasePacket (not served here): plain options record for building an API HttpClient.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Fusillade;
using XamBasePacket.Interfaces.Api;

namespace XamBasePacket.Services.Api.shared
{
    public class HttpClientOptions : IHttpClientOptions
    {
        public HttpClientOptions()
        {
        }

        public HttpClientOptions(Uri baseAddress)
        {
            BaseAddress = baseAddress;
        }

        public Uri BaseAddress { get; set; }
        public HttpMessageHandler MessageHandler { get; set; }
        public Func<HttpRequestMessage, Task<string>> AuthTokenFunction { get; set; }
        public Priority Priority { get; set; } = Priority.UserInitiated;
    }
}
