/*
 * Drives a progress popup that can end in one of three ways. Initialize reads
 * ProgressBarPopupOptions from the navigation parameters, fills the texts and starts waiting on
 * the task in the background. OnNavigatedTo then publishes ProgressStart with the display time in
 * milliseconds. Whichever comes first ends the popup: the task finishing, a ProgressFinished event
 * arriving, or the button being pressed. The first of these to reach OnFinished sends the result
 * back, and the shared _isTaskFinished flag makes every later call do nothing. Destroy drops the
 * event subscription taken in the constructor.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ControllerApp.Constants;
using ControllerApp.Events;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Popups
{
    /// <summary>
    /// Popup that waits on a caller-supplied task and closes itself with TaskCompleted, Timeout or Cancel
    /// once the task ends, the progress event fires, or the button is pressed.
    /// </summary>
    public class ProgressBarPopupViewModel : EvvirenViewModelBase, IDestructible
    {
        private readonly INavigationService _navigationService;
        private readonly IEventAggregator _eventAggregator;
        private ProgressBarPopupOptions _options;
        /// <summary>
        /// Set in OnFinished's finally on the first call, even if navigation throws. Only one
        /// result is ever sent back.
        /// </summary>
        private bool _isTaskFinished;
        private DelegateCommand<bool?> _actionCommand;
        private FormattedString _text;
        private FormattedString _title;
        private string _buttonText;

        public ProgressBarPopupViewModel(INavigationService navigationService,
            IEventAggregator eventAggregator,
            IUserDialogs dialogs) : base(dialogs, null)
        {
            _navigationService = navigationService;
            _eventAggregator = eventAggregator;

            // Subscribed from construction onward. Destroy removes the handler, so a dismissed
            // popup no longer reacts to the event.
            _eventAggregator.GetEvent<ProgressFinished>().Subscribe(ProgressFinished);
        }

        /// <summary>
        /// Disabled while IsBusy; ObservesProperty re-evaluates the command when IsBusy changes.
        /// </summary>
        public DelegateCommand<bool?> ActionCommand => _actionCommand ?? (_actionCommand = new DelegateCommand<bool?>(OnFinished,
            (arg) =>
            {
                return !IsBusy;
            }).ObservesProperty(() => IsBusy));

        private void OnFinished(bool? fromTask)
        {
            try
            {
                LogMethodStarted(nameof(OnFinished), null);

                // A second trigger, such as the task finishing after a timeout, returns here
                // without navigating again.
                if (_isTaskFinished)
                {
                    return;
                }

                // true gives TaskCompleted, false (the display time ran out) gives Timeout, null
                // (the button with no parameter) gives Cancel.
                _navigationService.GoBackAsync(("ProgressDialogResult",
                    new ProgressDialogNavigationResult(fromTask.HasValue ? fromTask.Value ? ProgressBarResult.TaskCompleted : ProgressBarResult.Timeout : ProgressBarResult.Cancel, _options.TaskToWait)));
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnFinished));
            }
            finally
            {
                _isTaskFinished = true;
                LogMethodEnded(nameof(OnFinished), null);
            }
        }

        public FormattedString Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public FormattedString Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string ButtonText
        {
            get => _buttonText;
            set => SetProperty(ref _buttonText, value);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(Initialize), null);

                // Without this key nothing is shown and no background wait is started.
                if (parameters.TryGetValue("ProgressBarPopupOptions", out _options))
                {
                    Title = _options.Title;
                    Text = _options.Text;
                    ButtonText = _options.ButtonText;

                    // Not awaited. The wait runs on the thread pool, so Initialize returns at
                    // once.
                    Task.Run(WaitForTask);
                }

                base.Initialize(parameters);
            }
            catch (Exception e)
            {
                LogError(e, nameof(Initialize));
            }
            finally
            {
                LogMethodEnded(nameof(Initialize), null);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // TotalMilliseconds is a double that the cast truncates; 2.5 seconds is published as
            // 2500.
            _eventAggregator.GetEvent<ProgressStart>().Publish((uint)_options.DisplayTime.TotalMilliseconds);
        }

        private async Task WaitForTask()
        {
            try
            {
                // A task that has already completed is still reported no sooner than 150 ms after
                // the wait starts.
                await Task.Delay(150);

                // A faulted or cancelled task is only logged. The finally block still reports it
                // as TaskCompleted.
                await _options.TaskToWait;
            }
            catch (Exception e)
            {
                LogError(e, nameof(WaitForTask));
            }
            finally
            {
                // This runs OnFinished on the main thread, the same thread as button presses, so
                // the _isTaskFinished check and the navigation happen there.
                MainThread.BeginInvokeOnMainThread(
                    () => { OnFinished(true); });
            }
        }

        public void Destroy()
        {
            _eventAggregator.GetEvent<ProgressFinished>().Unsubscribe(ProgressFinished);
        }

        /// <summary>
        /// The ProgressFinished event is treated as the display time running out, which gives
        /// Timeout.
        /// </summary>
        private void ProgressFinished()
        {
            OnFinished(false);
        }
    }
}
