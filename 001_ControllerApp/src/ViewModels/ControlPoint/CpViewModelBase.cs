/*
 * Base view model for pages that show one control point; it keeps ControlPoint and ConnectionState
 * in step with app-wide events published through Prism's event aggregator. The constructor
 * subscribes to four events: control point updated, and controller online task started, ended and
 * failed. Destroy unsubscribes them again and sets IsDestroyed. InitializeAsync seeds both
 * properties from a navigation parameter, and later events replace them when the Id matches or
 * when another view model published the change. Derived classes hook in through OnSubmit,
 * OnControlPointChanged and the virtual handlers, and error and validation messages appear as
 * toasts queued on the main thread.
 */
using Acr.UserDialogs;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerSubModule.Device;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ControllerSubModule.Resources;
using Xamarin.Essentials;

namespace ControllerApp.ViewModels.ControlPoint
{
	public class CpViewModelBase : BaseTabbedViewModel, IDestructible
	{
		#region -- Private members --

		protected readonly IControllerTcpService ControllerTcpService;
        protected readonly IAppSettingsService SettingsService;
        protected readonly IEventAggregator EventAggregator;
        protected readonly IPageDialogService PageDialogService;
        protected readonly IEvvirenDbContextFactory ContextFactory;

        protected bool Updated;
        /// <summary>
        /// InitFailed is set whenever a controller online task failure arrives, and IsDestroyed
        /// once Destroy has run; derived classes can check both.
        /// </summary>
        protected bool InitFailed;
        protected bool IsDestroyed;

		private ControlPointVm _controlPoint;
        private ConnectionState _connectionState;
        private bool _isConnectionLoading;
		protected DelegateCommand _submitCommand;
        /// <summary>
        /// Static, so it is shared by every instance of every derived view model: while one failure
        /// toast is queued, failures reported to any other instance show no toast.
        /// </summary>
        private static bool _failInProgress;

		#endregion

		#region -- Public properties --

		public CpViewModelBase(
            IAppSettingsService settingsService,
            IControllerTcpService controllerTcpService,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            IEvvirenDbContextFactory contextFactory,
			IUserDialogs userDialogs) : base(userDialogs)
        {
            SettingsService = settingsService;
			ControllerTcpService = controllerTcpService;
            EventAggregator = eventAggregator;
            PageDialogService = pageDialogService;
            ContextFactory = contextFactory;
            
			// Each subscription keeps a reference to this instance's handler until Destroy removes
			// it, so Destroy must run when the page goes away.
			EventAggregator.GetEvent<ControlPointUpdated>().Subscribe(OnControlPointUpdated);
            EventAggregator.GetEvent<ControllerOnlineTaskStarted>().Subscribe(OnControllerOnlineStarted);
            EventAggregator.GetEvent<ControllerOnlineTaskEnded>().Subscribe(OnControllerOnlineEnded);
            EventAggregator.GetEvent<ControllerOnlineTaskFailed>().Subscribe(OnControllerOnlineFailed);
        }
		
		public ControlPointVm ControlPoint
		{
			get => _controlPoint;
			set => SetProperty(ref _controlPoint, value, OnControlPointChanged);
		}

		public ConnectionState ConnectionState
        {
            get => _connectionState;
            set
			{
                // The assignment is queued to the main thread, so when the setter is called from
                // another thread the getter can still return the old value until the queued action
                // runs.
                MainThread.BeginInvokeOnMainThread(() =>
                {
	                SetProperty(ref _connectionState, value);
                });
			}

		}

        public bool IsConnectionLoading
		{
            get => _isConnectionLoading; 
            set => SetProperty(ref _isConnectionLoading, value);
		}

        /// <summary>
        /// Created lazily on first access. The can-execute delegate reads IsBusy, but the command
        /// does not observe that property, so OnIsBusyChanged raises CanExecuteChanged by hand.
        /// </summary>
        public virtual DelegateCommand SubmitCommand => _submitCommand ?? (_submitCommand = new DelegateCommand(
															OnSubmit,
															() => !IsBusy));

		#endregion

		#region -- Overrides --

        protected virtual void OnSubmit()
        {
        }
		
		public override Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(InitializeAsync));

                // The parameter is keyed by the ControlPointVm type name; when it is missing,
                // ControlPoint and ConnectionState keep their current values.
                if (parameters.TryGetValue(nameof(ControlPointVm), out ControlPointVm controlPoint))
                {
                    ControlPoint = controlPoint;
                    ConnectionState = controlPoint.ConnectionState;
                }

                // The base task is returned without being awaited, so the finally block logs the
                // end as soon as the call returns, which may be before that task completes.
                return base.InitializeAsync(parameters);
            }
            finally
            {
                LogMethodEnded(nameof(InitializeAsync));
            }
        }

        private void OnControllerOnlineStarted(ControlPointVm obj)
        {
            // No Id check here: a start event for any control point turns the loading indicator
            // on.
            IsConnectionLoading = true;
        }
        
        #endregion

        #region -- Protected helpers --

        protected virtual void OnControllerOnlineEnded(ControlPointVm controlPoint)
        {
            try
            {
                LogMethodStarted(nameof(OnControllerOnlineEnded));

                // Returning here skips the reset below, so IsConnectionLoading stays true whenever
                // either control point is null.
                if (ControlPoint == null || controlPoint == null)
                    return;

                // Only a matching Id replaces the shown control point, but an end event for any
                // control point clears the loading flag.
                if (controlPoint.Id == ControlPoint.Id)
                {
                    ConnectionState = controlPoint.ConnectionState;
                    ControlPoint = controlPoint;
                }

                IsConnectionLoading = false;

            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                LogMethodEnded(nameof(OnControllerOnlineEnded));
            }
        }

        protected virtual void OnControlPointUpdated((ControlPointVm cp, CpViewModelBase sender) obj)
        {
            // Updates this instance published itself, and null payloads, are ignored, which stops
            // a page from reapplying its own change.
            if (obj.sender != this && obj.cp != null)
            {
                ConnectionState = obj.cp.ConnectionState;
                ControlPoint = obj.cp;
            }
        }

        protected virtual void OnControllerOnlineFailed(ControllerException ex)
        {
            try
            {
                LogMethodStarted(nameof(OnControllerOnlineFailed));
                InitFailed = true;
                IsConnectionLoading = false;

                // Only the first failure queues a toast; the flag is cleared inside the queued
                // action, once the toast has been requested.
                if (_failInProgress)
                    return;

                _failInProgress = true;
				// The control point is captured now, so the queued check uses the one shown when
				// the failure arrived.
				var cPoint = ControlPoint;
                MainThread.BeginInvokeOnMainThread(() =>
                {
					// The toast appears only for a control point with a non-empty IpAddress. The
					// text is the inner exception's message, else the exception's message, else
					// the generic error text.
					if(!string.IsNullOrEmpty(cPoint?.IpAddress))
						UserDialogs.ShowErrorToast(ex?.InnerException?.Message ?? ex?.Message ?? AppResource.Error);
                    _failInProgress = false;
                });

            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                LogMethodEnded(nameof(OnControllerOnlineFailed));
            }
        }

        #endregion

        #region -- Overriden helpers --

        protected override void OnIsBusyChanged()
        {
            // Keeps SubmitCommand's enabled state in step with IsBusy, because the command does
            // not observe the property.
            SubmitCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        public virtual void Destroy()
        {
			EventAggregator.GetEvent<ControllerOnlineTaskStarted>().Unsubscribe(OnControllerOnlineStarted);
			EventAggregator.GetEvent<ControllerOnlineTaskEnded>().Unsubscribe(OnControllerOnlineEnded);
			EventAggregator.GetEvent<ControlPointUpdated>().Unsubscribe(OnControlPointUpdated);
			EventAggregator.GetEvent<ControllerOnlineTaskFailed>().Unsubscribe(OnControllerOnlineFailed);
			IsDestroyed = true;
        }

        protected override void DisplayValidationErrors()
        {
            // Only the first validation error is shown.
            DisplayFirstValidationError();
        }

        protected override void DisplayFirstValidationError()
        {
            base.DisplayFirstValidationError();
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The toast reads ErrorText when the queued action runs, which is after the base
                // call above.
                UserDialogs.ShowValidationToast(ErrorText);
            });
        }

        public override void DisplayError(Exception ex, string errorMessage = null, bool displayError = true)
        {
            // When displayError is false no toast is shown, but the base method is still called
            // with the same arguments.
            if (displayError)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // An explicit errorMessage takes precedence over the exception's own message.
                    UserDialogs.ShowErrorToast(errorMessage ?? ex.Message ?? ErrorResource.UnknownError);
                });
            }
            base.DisplayError(ex, errorMessage, displayError);
        }

        /// <summary>
        /// Called by the ControlPoint setter through SetProperty after the value changes; empty
        /// here so derived pages can react.
        /// </summary>
        protected virtual void OnControlPointChanged()
        {
        }

        #endregion
    }
}
