/*
 * Turns a menu tap into a SelectedMenuChanged event: GoToCommand passes a string index to OnGoTo,
 * which parses it and publishes the number through the event aggregator, between start and end log
 * calls. Errors are shown in an alert before the base class handles them.
 */
using Acr.UserDialogs;
using ControllerApp.Events;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Services;
using Log = Serilog.Log;

namespace ControllerApp.ViewModels
{
    public class ControlPanelPageViewModel : EvvirenViewModelBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IPageDialogService _pageDialogService;
        private DelegateCommand<string> _goToCommand;

        public ControlPanelPageViewModel(
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            IUserDialogs dialogs) :
            base(dialogs, null)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
        }

        /// <summary>
        /// Built once on first access; ObservesProperty re-checks CanExecute whenever IsBusy
        /// changes, so the command is disabled while busy.
        /// </summary>
        public DelegateCommand<string> GoToCommand =>
            _goToCommand ??= new DelegateCommand<string>(OnGoTo, (index) => !IsBusy)
                .ObservesProperty(() => IsBusy);

        private void OnGoTo(string index)
        {
            try
            {
                LogMethodStarted(nameof(OnGoTo));

                // A parameter of "2" publishes 2; a non-numeric one publishes nothing.
                if (int.TryParse(index, out var ind))
                {
                    _eventAggregator.GetEvent<SelectedMenuChanged>().Publish(ind);
                }

            }
            finally
            {
                LogMethodEnded(nameof(OnGoTo));
            }
        }

        public override void DisplayError(string error)
        {
            // A null error shows the generic unknown-error text; the alert task is not awaited, so
            // base handling runs at once.
            _pageDialogService.DisplayAlertAsync(Resources.AppResource.Waring,
                error ?? ControllerSubModule.Resources.ErrorResource.UnknownError,
                Resources.AppResource.Ok);

            base.DisplayError(error);
        }
    }
}
