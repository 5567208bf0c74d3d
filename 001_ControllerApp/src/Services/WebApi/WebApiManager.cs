/*
 * Calls the IEvvirenApi endpoints, wrapping each call in MakeRequest and then in
 * MakeGenericRequest from ControllerApiManager. The overridden MakeGenericRequest adds a single
 * automatic re-login. On a 401 it reads the URL, email and password from app settings and logs in.
 * If the login succeeds, it hands the result to SaveCredentials and repeats the original call
 * once.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerSubModule.Models;
using ControllerSubModule.Models.Evviren;
using ControllerSubModule.WebApi;
using Fusillade;
using Serilog;
using XamBasePacket.Bases;
using XamBasePacket.Interfaces.Api;
using XamBasePacket.Models;
using XamBasePacket.Services.Api.shared;

namespace ControllerApp.Services.WebApi
{
    public class WebApiManager : ControllerApiManager<IEvvirenApi>, IWebApiService
    {
        private readonly IAppSettingsService _appSettingsService;

        public WebApiManager(IExtendedApiService<IEvvirenApi> apiService,
            IAppSettingsService appSettingsService) : base(apiService)
        {
            _appSettingsService = appSettingsService;
        }

        /// <summary>
        /// Builds its own client from baseUrl instead of the configured one, so it works before
        /// WebApiUrl has been used. Goes through the base MakeGenericRequest, so a 401 here
        /// is returned as is and does not trigger the re-login path.
        /// </summary>
        public virtual async Task<IResponse<WebApiData<UserResponse>>> Login(string baseUrl, string userName,
            string password)
        {
            var model = new UserLoginRequest
            {
                Email = userName,
                Password = password
            };
            return await base.MakeGenericRequest(ct =>
                MakeRequest(innerCt => ApiService.GetApi(new HttpClientOptions(new Uri(baseUrl))).Login(model, innerCt), ct));
        }

        public async Task<IResponse<WebApiData>> DeleteAllViKeys()
        {
            // This client is requested at Fusillade's UserInitiated priority, while the other
            // calls use GetApi's default.
            return await MakeGenericRequest(ct =>
                MakeRequest(innerCt =>  ApiService.GetApi(Priority.UserInitiated).DeleteAllViKeys(innerCt), ct));
        }

        /// <inheritdoc />
        public async Task<IResponse<OtaDto>> CheckUpdate(string model, string version)
        {
            return await MakeGenericRequest(ct =>
                MakeRequest(innerCt =>  ApiService.GetApi().CheckUpdate(new OtaRequest{ Model= model, Ver = version}, innerCt), ct));
        }

        public async Task<IResponse<LimitsResponse>> GetLimits(LimitsRequest currentLimits)
        {
            return await MakeGenericRequest(ct => MakeRequest(
                innerCt => ApiService.GetApi().GetLimits(currentLimits, innerCt),
                ct));
        }

        protected override async Task<TTResponse> MakeGenericRequest<TTResponse>(
            Func<CancellationToken, Task<TTResponse>> apiCallFunction, CancellationToken cancellationToken = default)
        {
            var response = await base.MakeGenericRequest(apiCallFunction, cancellationToken);
            // Any status other than 401, failures included, passes through untouched.
            if (response.StatusCode != HttpStatusCode.Unauthorized)
            {
                return response;
            }

            var baseUrl = _appSettingsService.WebApiUrl;
            var username = await _appSettingsService.GetCloudEmail();
            var password = await _appSettingsService.GetCloudPassword();
            // Login uses the base pipeline, so a 401 from the login itself cannot re-enter this
            // method. Each call makes at most one login and one retry.
            var loginResult = await Login(baseUrl, username, password);
            // The retry needs three things: transport success, a non-null body, and Status true.
            // If any is missing, the original 401 response is returned.
            if (loginResult.IsSuccess && loginResult.Content != null && loginResult.Content.Status)
            {
                // Credentials refreshed, retry original request.
                await _appSettingsService.SaveCredentials(loginResult);
                // Whatever the retry returns is passed back, even another 401.
                response = await base.MakeGenericRequest(apiCallFunction, cancellationToken);
            }

            return response;
        }
    }
}
