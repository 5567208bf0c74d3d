using System.Threading.Tasks;
using ControllerSubModule.Models;
using XamBasePacket.Bases;

namespace ControllerSubModule.WebApi
{
    /// <summary>
    /// Account and ViKey calls of the cloud. A reply's Content is read only when IsSuccess is set.
    /// </summary>
    public interface IControllerApiService
    {
        Task<IResponse<WebApiData<SendCodeModel>>> SendCode(string email);
        Task<IResponse<WebApiData<UserResponse>>> SignUp(RegisterModel model);
        Task<IResponse<WebApiData>> ResetPassword(string email);
        Task<IResponse<WebApiData>> ChangePassword(ChangePasswordRequest model);
        Task<IResponse<WebApiData<KeyModelContainer>>> GetViKey();
        Task<IResponse<WebApiData>> DeleteViKey(string keyNumber);
        Task<IResponse<WebApiData>> UpdateRemoteViKey(uint rawKey, ControlPointDto[] controlPoints);
    }
}
