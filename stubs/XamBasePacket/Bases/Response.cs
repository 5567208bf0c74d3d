// Stand-in for XamBasePacket (not served here): result of an API call or of a popup callback.
using System;
using System.Net;

namespace XamBasePacket.Bases
{
    public interface IResponse
    {
        bool IsSuccess { get; }
        HttpStatusCode StatusCode { get; }
        string ErrorMessage { get; }
        Exception Error { get; }
    }

    public interface IResponse<out T> : IResponse
    {
        T Content { get; }
    }

    public class Response : IResponse
    {
        public Response(bool isSuccess)
        {
            IsSuccess = isSuccess;
            StatusCode = isSuccess ? HttpStatusCode.OK : default;
        }

        public bool IsSuccess { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Error { get; set; }
    }

    public class Response<T> : Response, IResponse<T>
    {
        public Response(bool isSuccess, T content = default) : base(isSuccess)
        {
            Content = content;
        }

        public T Content { get; set; }
    }
}
