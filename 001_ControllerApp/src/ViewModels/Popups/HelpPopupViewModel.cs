/*
 * Shows a help popup whose title and content come from navigation parameters. The content may be
 * passed as a FormattedString or as a plain string, and the Close command navigates back.
 */
using ControllerApp.ViewModels.Base;
using Acr.UserDialogs;
using ControllerApp.Resources;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Popups
{
    public class HelpPopupViewModel : EvvirenViewModelBase
    {
        private readonly INavigationService _navigationService;
        private DelegateCommand _closeCommand;

        public HelpPopupViewModel(INavigationService navigationService, IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
        }

        #region --- Public Properties ---

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private FormattedString _content;
        public FormattedString Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        #endregion

        #region --- Commands ---

        public DelegateCommand CloseCommand =>
            _closeCommand ?? (_closeCommand = new DelegateCommand(OnClose,
                    () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        private void OnClose()
        {
            // GoBackAsync is not awaited; the popup just starts closing.
            _navigationService.GoBackAsync();
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Get title / content.
            if (parameters.TryGetValue(nameof(Title), out _title))
            {
                // TryGetValue writes the backing field directly and bypasses SetProperty, so the
                // change must be announced by hand.
                RaisePropertyChanged(nameof(Title));
            }

            // A FormattedString parameter is tried first. A plain string under the same key falls
            // back to the implicit string-to-FormattedString conversion in the second branch.
            if (parameters.TryGetValue(nameof(Content), out FormattedString formattedContent))
            {
                Content = formattedContent;
            }
            else if (parameters.TryGetValue(nameof(Content), out string content))
            {
                Content = content;
            }
        }

        #endregion
    }
}
