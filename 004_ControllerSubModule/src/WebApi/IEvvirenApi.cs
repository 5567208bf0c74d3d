using System.Threading;
using System.Threading.Tasks;
using ControllerSubModule.Models;
using ControllerSubModule.Models.Evviren;
using Refit;

namespace ControllerSubModule.WebApi
{
    /// <summary>
    /// The cloud's REST routes, relative to the WebApiUrl setting. Request bodies are JSON. Routes
    /// marked with the Authorization header carry the access token from sign-in, which the HTTP
    /// client fills in through its AuthTokenFunction.
    /// </summary>
    public interface IEvvirenApi
    {
        [Post("/api/auth/login")]
        Task<WebApiData<UserResponse>> Login([Body] UserLoginRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// The reply holds the code itself; the app compares it with the one the user types.
        /// </summary>
        [Post("/api/auth/code")]
        Task<WebApiData<SendCodeModel>> SendCode([Body] EmailRequest request, CancellationToken cancellationToken = default);

        [Post("/api/auth/register")]
        Task<WebApiData<UserResponse>> SignUp([Body] RegisterModel request, CancellationToken cancellationToken = default);

        [Post("/api/auth/password/reset")]
        Task<WebApiData> ResetPassword([Body] EmailRequest request, CancellationToken cancellationToken = default);

        [Post("/api/auth/password")]
        [Headers("Authorization: Bearer")]
        Task<WebApiData> ChangePassword([Body] ChangePasswordRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Issues a new ViKey to the account on each call.
        /// </summary>
        [Post("/api/vikeys")]
        [Headers("Authorization: Bearer")]
        Task<WebApiData<KeyModelContainer>> GetViKey(CancellationToken cancellationToken = default);

        [Delete("/api/vikeys/{keyNumber}")]
        [Headers("Authorization: Bearer")]
        Task<WebApiData> DeleteViKey(string keyNumber, CancellationToken cancellationToken = default);

        [Delete("/api/vikeys")]
        [Headers("Authorization: Bearer")]
        Task<WebApiData> DeleteAllViKeys(CancellationToken cancellationToken = default);

        /// <summary>
        /// Replaces the controllers and schedules the ViKey opens.
        /// </summary>
        [Put("/api/vikeys/{rawKey}/controlpoints")]
        [Headers("Authorization: Bearer")]
        Task<WebApiData> UpdateRemoteViKey(uint rawKey, [Body] ControlPointDto[] controlPoints, CancellationToken cancellationToken = default);

        [Post("/api/firmware/check")]
        [Headers("Authorization: Bearer")]
        Task<OtaDto> CheckUpdate([Body] OtaRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sends the current counts and gets the account's limits back.
        /// </summary>
        [Post("/api/limits")]
        [Headers("Authorization: Bearer")]
        Task<LimitsResponse> GetLimits([Body] LimitsRequest request, CancellationToken cancellationToken = default);
    }
}
