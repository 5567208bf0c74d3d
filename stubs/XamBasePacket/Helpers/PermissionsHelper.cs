// Stand-in for XamBasePacket (not served here): checks, then requests, a Xamarin.Essentials permission and warns when it is refused.
using System.Threading.Tasks;
using Prism.Services;
using Xamarin.Essentials;

namespace XamBasePacket.Helpers
{
    public static class PermissionsHelper
    {
        public class PermissionParameters
        {
            /// <summary>Shows the refusal warning; no warning when null.</summary>
            public IPageDialogService PageDialogService { get; set; }

            /// <summary>Warning text shown when the permission is refused; no warning when null.</summary>
            public string ErrorMessage { get; set; }

            public string ErrorTitle { get; set; }

            public string OkButton { get; set; } = "OK";
        }

        /// <summary>True when TPermission is (or becomes) granted.</summary>
        public static async Task<bool> PermissionsRequest<TPermission>(PermissionParameters parameters)
            where TPermission : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<TPermission>();
            if (status != PermissionStatus.Granted)
                status = await Permissions.RequestAsync<TPermission>();

            if (status == PermissionStatus.Granted)
                return true;

            if (parameters?.PageDialogService != null && !string.IsNullOrEmpty(parameters.ErrorMessage))
                await parameters.PageDialogService.DisplayAlertAsync(parameters.ErrorTitle, parameters.ErrorMessage, parameters.OkButton);
            return false;
        }
    }
}
