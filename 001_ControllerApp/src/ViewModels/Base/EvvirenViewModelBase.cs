/*
 * Shared view model base that adds a logger, a dialog service, a back-button lock flag and loader
 * helpers on top of ValidationViewModelBase. The loader methods set IsBusy first and then show or
 * hide the loading dialog on the main thread, posting the call there when invoked from another
 * thread. The logging helpers forward to logger extension methods and tag each entry with the
 * calling member's name and, unless a prefix is given, the runtime type's name.
 */
using ControllerSubModule.Logger;
using Serilog;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using ControllerApp.Resources;
using System;
using Acr.UserDialogs;
using CommonServiceLocator;
using XamBasePacket.Bases;

namespace ControllerApp.ViewModels.Base
{
    public class EvvirenViewModelBase : ValidationViewModelBase
    {
        public readonly ILogger Logger;
        protected readonly IUserDialogs UserDialogs;
        private bool _backButtonLocked;

        public EvvirenViewModelBase(IUserDialogs userDialogs, ILogger logger = null)
        {
            // Without an injected logger, the one registered with the service locator is used, so
            // the locator must be set up before any view model is built.
            Logger = logger ?? ServiceLocator.Current.GetInstance<ILogger>();
            UserDialogs = userDialogs;
        }

        public bool BackButtonBlocked
        {
            get => _backButtonLocked;
            set => SetProperty(ref _backButtonLocked, value);
        }

        #region Overrides
        public virtual void DisplayError(string error)
        {
            // The cast on null selects the exception-first overload; no exception is passed, only
            // the message and true.
            DisplayError((Exception)null, error, true);
        }

        protected virtual void DisplaySoftError(string error)
        {
            // Only sets ErrorText for the view to show; no dialog or toast appears.
            ErrorText = error;
        }

        public virtual void ShowLoader()
        {
            IsBusy = true;

            if (MainThread.IsMainThread)
            {
                UserDialogs.ShowLoading(AppResource.Loading);
            }
            else
            {
                // A posted call runs later, so IsBusy is already true before the loading dialog
                // appears.
                MainThread.BeginInvokeOnMainThread(() => UserDialogs.ShowLoading(AppResource.Loading));
            }
        }

        public virtual void HideLoader()
        {
            IsBusy = false;

            if (MainThread.IsMainThread)
            {
                UserDialogs.HideLoading();
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() => UserDialogs.HideLoading());
            }
        }
        #endregion
        
        #region Logs
        protected virtual void LogEvent([CallerMemberName] string eventName = null, string prefix = null, params string[] args)
        {
            Logger.LogEvent(eventName, prefix ?? GetType().Name, args);
        }

        protected virtual void LogResponse<T>(T response, string apiMethod, string prefix = null, params string[] args) where T : IResponse
        {
            Logger.LogResponse(response, apiMethod, prefix ?? GetType().Name, args);
        }

        protected virtual void LogMethodStarted([CallerMemberName] string eventName = null, string prefix = null, params string[] args)
        {
            // Example: called from OnRefresh in WizardWiFiDirectPageViewModel with no prefix, it
            // logs OnRefresh under the prefix WizardWiFiDirectPageViewModel, because GetType
            // returns the runtime type.
            Logger.MethodStarted(eventName, prefix ?? GetType().Name, args);
        }

        protected virtual void LogMethodEnded([CallerMemberName] string eventName = null, string prefix = null, params string[] args)
        {
            Logger.MethodEnded(eventName, prefix ?? GetType().Name, args);
        }

        protected virtual void LogError(Exception ex, [CallerMemberName] string eventName = null, string prefix = null, params string[] args)
        {
            Logger.LogError(ex, eventName, prefix ?? GetType().Name, args);
        }

        protected virtual void LogError(string error, [CallerMemberName] string eventName = null, string prefix = null, params string[] args)
        {
            Logger.LogError(error, eventName, prefix ?? GetType().Name, args);
        }
        #endregion
    }
}
