/*
 * Content page base that, off iOS, intercepts the back button and shows a toast with an Exit
 * action instead of navigating back. Choosing Exit asks the current process to close its main
 * window and then releases the Process handle, logging any failure.
 */
using System;
using System.Diagnostics;
using Acr.UserDialogs;
using ControllerApp.Resources;
using ControllerSubModule.Logger;
using Serilog;
using Xamarin.Forms;

namespace ControllerApp.Views.Base
{
    public class ConfirmQuitBasePage : BaseEvvirenPage
    {
        protected readonly IUserDialogs UserDialogs;

        public ConfirmQuitBasePage(ILogger logger, IUserDialogs userDialogs) : base(logger)
        {
            this.UserDialogs = userDialogs;
        }

        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == Device.iOS)
                return base.OnBackButtonPressed();
                
            UserDialogs.Toast(new ToastConfig(AppResource.PressExitToClose) { Action = new ToastAction { Action = OnExitAction, Text = AppResource.Exit } });
            // Returning true marks the press as handled, so the page stays open unless the toast's
            // Exit action is tapped.
            return true;
        }

        private void OnExitAction()
        {
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                currentProcess.CloseMainWindow();
                currentProcess.Close();
            }
            catch (Exception ex)
            {
                // An exception from the process calls is logged and swallowed, so the app keeps
                // running.
                Logger.LogError(ex);
            }
        }
    }
}
