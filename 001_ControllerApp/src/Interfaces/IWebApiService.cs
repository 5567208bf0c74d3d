/*
 * Extends IControllerApiService with web API calls for deleting all ViKeys, checking updates by
 * model and version, logging in against a given base URL, and fetching limits, each returning an
 * IResponse wrapper.
 */
using ControllerSubModule.Models;
using ControllerSubModule.Models.Evviren;
using ControllerSubModule.WebApi;
using System.Threading.Tasks;
using XamBasePacket.Bases;

namespace ControllerApp.Interfaces
{
    public interface IWebApiService : IControllerApiService
    {
        Task<IResponse<WebApiData>> DeleteAllViKeys(); 
        Task<IResponse<OtaDto>> CheckUpdate (string model, string version);
        Task<IResponse<WebApiData<UserResponse>>> Login(string baseUrl, string userName, string password);
        Task<IResponse<LimitsResponse>> GetLimits(LimitsRequest currentLimits);
    }
}
