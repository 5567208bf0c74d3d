/*
 * Holds the title and source for a web view page as bindable properties filled from navigation
 * parameters. OnNavigatedTo reads optional values stored under the keys "PageTitle" and
 * "WebSource" and leaves a property unchanged when its key is absent. It then hands the parameters
 * to the base class. Any exception raised while reading them is logged and not rethrown.
 */
using System;
using Acr.UserDialogs;
using Prism.Navigation;
using Serilog;
using ControllerApp.ViewModels.Base;
using Xamarin.Forms;

namespace ControllerApp.ViewModels
{
    public class WebViewPageViewModel : EvvirenViewModelBase
    {
        private WebViewSource _webSource;
        private string _pageTitle;

        public WebViewPageViewModel(
            IUserDialogs userDialogs, 
            ILogger logger = null) 
            : base(userDialogs, logger)
        {
        }

        public WebViewSource WebSource
        {
            get => _webSource;
            set => SetProperty(ref _webSource, value);
        }

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(OnNavigatedTo));

                // The parameter keys are the property names, so callers must pass the values as
                // "PageTitle" and "WebSource".
                if (parameters.TryGetValue<string>(nameof(PageTitle), out var pageTitle))
                {
                    PageTitle = pageTitle;
                }

                if (parameters.TryGetValue<WebViewSource>(nameof(WebSource), out var webSource))
                {
                    WebSource = webSource;
                }

                // Called only after both properties are assigned; if an earlier step throws, this
                // call is skipped and only the log entry remains.
                base.OnNavigatedTo(parameters);
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(OnNavigatedTo));
            }
            finally
            {
                LogMethodEnded(nameof(OnNavigatedTo));
            }
        }
    }
}
