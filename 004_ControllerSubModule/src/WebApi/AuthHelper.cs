using System;
using ControllerSubModule.Models;
using ControllerSubModule.Resources;
using Prism.Services;
using Xamarin.Essentials;
using XamBasePacket.Bases;

namespace ControllerSubModule.WebApi
{
    /// <summary>
    /// Checks the status of a cloud reply and shows the text of its error code when it failed,
    /// or the given message when the code has no text. A null reply comes only from a failed
    /// request, which the request wrapper has already reported, so it gives false and shows
    /// nothing more.
    /// </summary>
    public static class AuthHelper
    {
        /// <summary>
        /// The alert is posted to the main thread, since replies may be handled on a background
        /// thread; this returns without waiting for it.
        /// </summary>
        public static bool HandleAuthResponse(IErrorCodeData data, IPageDialogService pageDialogService,
            string errorMessage = null)
        {
            if (data == null || data.Status)
            {
                return data != null;
            }

            var message = GetErrorMessage(data.Error, errorMessage);
            MainThread.BeginInvokeOnMainThread(() =>
                pageDialogService.DisplayAlertAsync(ErrorResource.Warning, message, ErrorResource.Ok));
            return false;
        }

        public static bool HandleAuthResponse(IErrorCodeData data, ViewModelBase viewModel, string errorMessage = null)
        {
            if (data == null || data.Status)
            {
                return data != null;
            }

            viewModel.DisplayError((Exception)null, GetErrorMessage(data.Error, errorMessage), true);
            return false;
        }

        private static string GetErrorMessage(ErrorCodes error, string errorMessage)
        {
            return ErrorResource.ResourceManager.GetString(error.ToString(), ErrorResource.Culture)
                   ?? errorMessage
                   ?? ErrorResource.UnknownError;
        }
    }
}
