// Stand-in for Prism.Forms (not served here): alerts and action sheets through the application's main page (Xamarin.Forms DisplayAlert/DisplayActionSheet).
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    public class PageDialogService : IPageDialogService
    {
        private static Page MainPage => Application.Current?.MainPage ?? throw new InvalidOperationException("No main page to show the dialog on");

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
            => MainPage.DisplayAlert(title, message, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
            => MainPage.DisplayAlert(title, message, acceptButton, cancelButton);

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
            => MainPage.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
    }
}
