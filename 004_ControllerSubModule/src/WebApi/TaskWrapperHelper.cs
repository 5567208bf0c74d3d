using System.Net;
using System.Threading.Tasks;
using XamBasePacket.Bases;

namespace ControllerSubModule.WebApi
{
    public static class TaskWrapperHelper
    {
        /// <summary>
        /// Hands a failed response to the view model: a 401 to UnauthorizedApiCall, any other
        /// failure to DisplayError, which shows it only when displayError is set. The response is
        /// returned either way. Exceptions of the call, such as NoInternetException, are left to
        /// the caller.
        /// </summary>
        public static async Task<IResponse<T>> WrapTaskWithApiResponse<T>(this Task<IResponse<T>> task,
            ViewModelBase viewModel, bool displayError = false)
        {
            var response = await task;
            if (!response.IsSuccess)
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    viewModel.UnauthorizedApiCall();
                }
                else
                {
                    viewModel.DisplayError(response.Error, response.ErrorMessage, displayError);
                }
            }

            return response;
        }
    }
}
