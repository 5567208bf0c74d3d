/*
 * Receives a formatted title, body and footer through navigation parameters and exposes them as
 * bindable properties for a popup. Initialize fills only the parts whose keys are present and logs
 * any exception without rethrowing it. On leaving, the parameters pass through PopupKeys before
 * base navigation handling.
 */
using Acr.UserDialogs;
using ControllerApp.Helpers;
using ControllerApp.ViewModels.Base;
using Prism.Navigation;
using Serilog;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Popups
{
    public class AboutPopupViewModel : EvvirenViewModelBase
    {
        public AboutPopupViewModel(IUserDialogs userDialogs, ILogger logger = null) : base(userDialogs, logger)
        {
        }

        private FormattedString _formattedTitle;
        public FormattedString FormattedTitle
        {
            get => _formattedTitle;
            set => SetProperty(ref _formattedTitle, value);
        }

        private FormattedString _formattedBody;
        public FormattedString FormattedBody
        {
            get => _formattedBody;
            set => SetProperty(ref _formattedBody, value);
        }

        private FormattedString _formattedFooter;
        public FormattedString FormattedFooter
        {
            get => _formattedFooter;
            set => SetProperty(ref _formattedFooter, value);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                // The out argument writes straight into the backing field and skips SetProperty,
                // so the change notification has to be raised by hand, and only when the key was
                // found.
                if (parameters.TryGetValue(nameof(FormattedTitle), out _formattedTitle))
                    RaisePropertyChanged(nameof(FormattedTitle));
                
                if (parameters.TryGetValue(nameof(FormattedBody), out _formattedBody))
                    RaisePropertyChanged(nameof(FormattedBody));
                
                if (parameters.TryGetValue(nameof(FormattedFooter), out _formattedFooter))
                    RaisePropertyChanged(nameof(FormattedFooter));
                
                // Base initialization runs after the three fields are set, so any base logic that
                // runs here already sees them.
                base.Initialize(parameters);
            }
            catch (System.Exception e)
            {
                LogError(e);
            }
            finally
            {
                LogMethodEnded();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                // PopupKeys.IgnoreOnNavigating gets the parameters before base handling runs. With
                // no catch block, an exception still logs the method end and then propagates.
                PopupKeys.IgnoreOnNavigating(parameters);
                base.OnNavigatedFrom(parameters);
            }
            finally
            {
                LogMethodEnded();
            }
        }
    }
}
