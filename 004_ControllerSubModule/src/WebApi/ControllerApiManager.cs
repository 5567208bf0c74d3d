/*
 * Base class that carries each account and ViKey call of the cloud API through two layers.
 * MakeRequest turns a raw Refit call into an IResponse, converting network and HTTP failures into
 * failed responses. MakeGenericRequest wraps that whole step. Each public method builds a pair of
 * lambdas: the outer one receives the token from MakeGenericRequest, and the inner one passes it
 * on to the Refit method. The API client is fetched from ApiService anew for every request rather
 * than cached.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ControllerSubModule.Models;
using Refit;
using XamBasePacket.Bases;
using XamBasePacket.Exceptions;
using XamBasePacket.Interfaces.Api;
using Xamarin.Essentials;

namespace ControllerSubModule.WebApi
{
    /// <summary>
    /// Runs cloud calls and turns their results and request failures into responses. Every call
    /// goes through MakeGenericRequest, so an override there applies to all of them.
    /// </summary>
    public abstract class ControllerApiManager<TApi> : IControllerApiService where TApi : IEvvirenApi
    {
        protected ControllerApiManager(IExtendedApiService<TApi> apiService)
        {
            // ApiService is set once here and is exposed to subclasses read-only.
            ApiService = apiService;
        }

        protected IExtendedApiService<TApi> ApiService { get; }

        public async Task<IResponse<WebApiData<SendCodeModel>>> SendCode(string email)
        {
            // The cast uses an explicit conversion defined on EmailRequest. The token is always
            // default here, because no public method takes one, unless an override of
            // MakeGenericRequest supplies its own.
            return await MakeGenericRequest(ct =>
                MakeRequest(innerCt => ApiService.GetApi().SendCode((EmailRequest)email, innerCt), ct));
        }

        public async Task<IResponse<WebApiData<UserResponse>>> SignUp(RegisterModel model)
        {
            return await MakeGenericRequest(ct =>
                MakeRequest(innerCt => ApiService.GetApi().SignUp(model, innerCt), ct));
        }

        public async Task<IResponse<WebApiData>> ResetPassword(string email)
        {
            return await MakeGenericRequest(ct =>
                MakeRequest(innerCt => ApiService.GetApi().ResetPassword((EmailRequest)email, innerCt), ct));
        }

        public async Task<IResponse<WebApiData>> ChangePassword(ChangePasswordRequest model)
        {
            return await MakeGenericRequest(ct =>
                MakeRequest(innerCt => ApiService.GetApi().ChangePassword(model, innerCt), ct));
        }

        public async Task<IResponse<WebApiData<KeyModelContainer>>> GetViKey()
        {
            return await MakeGenericRequest(ct =>
                MakeRequest(innerCt => ApiService.GetApi().GetViKey(innerCt), ct));
        }

        public async Task<IResponse<WebApiData>> DeleteViKey(string keyNumber)
        {
            return await MakeGenericRequest(ct =>
                MakeRequest(innerCt => ApiService.GetApi().DeleteViKey(keyNumber, innerCt), ct));
        }

        public async Task<IResponse<WebApiData>> UpdateRemoteViKey(uint rawKey, ControlPointDto[] controlPoints)
        {
            return await MakeGenericRequest(ct =>
                MakeRequest(innerCt => ApiService.GetApi().UpdateRemoteViKey(rawKey, controlPoints, innerCt), ct));
        }

        /// <summary>
        /// Throws NoInternetException when the device has no internet. Otherwise an HTTP error
        /// reply (ApiException), an unreachable server and a cancelled or timed-out call (which
        /// Refit wraps in ApiRequestException) all come back as a failed response that carries the
        /// exception; other exceptions are thrown.
        /// </summary>
        protected async Task<IResponse<T>> MakeRequest<T>(Func<CancellationToken, Task<T>> apiCallFunction,
            CancellationToken cancellationToken = default)
        {
            // This check runs before the try block, so NoInternetException reaches the caller
            // instead of becoming a failed response. Limited or unknown access also throws, since
            // only NetworkAccess.Internet passes.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                throw new NoInternetException();
            }

            try
            {
                // A reply whose HTTP status succeeds counts as IsSuccess even when the cloud's own
                // Status field is false. That field is checked elsewhere, as in AuthHelper.
                return new Response<T>(true, await apiCallFunction(cancellationToken));
            }
            catch (ApiException ex)
            {
                // StatusCode is copied only for HTTP error replies. TaskWrapperHelper uses a 401
                // from here to call UnauthorizedApiCall instead of DisplayError.
                return new Response<T>(false)
                {
                    StatusCode = ex.StatusCode,
                    ErrorMessage = ex.Message,
                    Error = ex
                };
            }
            catch (Exception ex) when (ex is ApiRequestException || ex is HttpRequestException ||
                                       ex is OperationCanceledException)
            {
                // StatusCode is left unset for these failures. OperationCanceledException also
                // covers HttpClient timeouts, because TaskCanceledException derives from it.
                return new Response<T>(false)
                {
                    ErrorMessage = ex.Message,
                    Error = ex
                };
            }
        }

        protected virtual Task<TTResponse> MakeGenericRequest<TTResponse>(
            Func<CancellationToken, Task<TTResponse>> apiCallFunction, CancellationToken cancellationToken = default)
            where TTResponse : IResponse
        {
            // The base version only forwards the token and returns the task without awaiting it.
            // The method is virtual so a subclass can run its own code around every call.
            return apiCallFunction(cancellationToken);
        }
    }
}
