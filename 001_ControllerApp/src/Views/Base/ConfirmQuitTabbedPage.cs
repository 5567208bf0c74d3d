/*
 * Tabbed-page counterpart of the confirm-quit page. It keeps its own logger and dialog service.
 * Off iOS, a back press shows a toast with an Exit action rather than leaving. Exit asks the
 * process to close its main window, then releases the handle.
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
    public class ConfirmQuitTabbedPage : StyledTabbedPage
    {
        protected readonly IUserDialogs UserDialogs;
        protected readonly ILogger Logger;

        public ConfirmQuitTabbedPage(ILogger logger, IUserDialogs userDialogs)
        {
            this.Logger = logger;
            this.UserDialogs = userDialogs;
        }

        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == Device.iOS)
                return base.OnBackButtonPressed();
            
            UserDialogs.Toast(new ToastConfig(AppResource.PressExitToClose) { Action = new ToastAction { Action = OnExitAction, Text = AppResource.Exit } });
            // True tells Xamarin.Forms the press is handled, so no tab or navigation change
            // happens.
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
                // Failures are only logged, leaving the user on the current page.
                Logger.LogError(ex);
            }
        }
    }
}
