// Stand-in for Acr.UserDialogs (not served here): the dialogs interface the app injects (loading indicator and toasts).
using System;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title);
        void HideLoading();
        IDisposable Toast(ToastConfig config);
    }
}
