/*
 * Shows a conflict found during import, either a user that already exists on the controller or a
 * key ID that already exists. It returns the user's chosen ImportConflictResult to the previous
 * page. Title, description and content text are all derived from Reason plus the name and key
 * taken from ImportConflictNavigationData.
 */
using ControllerApp.Constants;
using ControllerApp.Helpers;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using XamBasePacket.Bases;

namespace ControllerApp.ViewModels.Popups
{
    public class ImportConflictPopupViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        public ImportConflictPopupViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        #region --- Public Properties ---

        private ImportConflictReason _reason;
        public ImportConflictReason Reason
        {
            get => _reason;
            // Changing Reason refreshes all three derived texts, because each of them branches on
            // it.
            set => SetProperty(ref _reason, value, () =>
            {
                RaisePropertyChanged(nameof(Content));
                RaisePropertyChanged(nameof(Description));
                RaisePropertyChanged(nameof(Title));
            });
        }

        /// <summary>
        /// For a user conflict only the name is shown. Otherwise the key ID is added on a second
        /// line, with the Unknown_KEYID text used when the key is null.
        /// </summary>
        public string Content =>
            Reason == ImportConflictReason.UserExistsOnController ? $"{AppResource.KeyUser}: {_name}" :
                $"{AppResource.KeyUser}: {_name}\nKey ID: {_key ?? AppResource.Unknown_KEYID}";

        public string Description =>
            Reason == ImportConflictReason.UserExistsOnController
                ? ValidationResource.UserAlreadyExist 
                : ValidationResource.KeyIdAlreadyExist;

        public string Title => Reason == ImportConflictReason.UserExistsOnController
            ? ValidationResource.UserExist 
            : ValidationResource.KeyExist;

        #endregion

        #region --- Commands ---

        private string _name;
        private string _key;
        private DelegateCommand<ImportConflictResult?> _chooseResultCommand;
        /// <summary>
        /// The parameter is nullable, so a missing or unconvertible command argument can arrive as
        /// null; OnChooseResult ignores it.
        /// </summary>
        public DelegateCommand<ImportConflictResult?> ChooseResultCommand =>
            _chooseResultCommand ?? (_chooseResultCommand = new DelegateCommand<ImportConflictResult?>(
                    OnChooseResult,
                    (arg) => !IsBusy)
                .ObservesProperty(() => IsBusy));

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            
            if (parameters.TryGetValue(nameof(ImportConflictNavigationData), out ImportConflictNavigationData data))
            {
                _name = data.Name;
                _key = data.Key;
                // _name and _key are set before Reason, so the change notifications raised by the
                // Reason setter already see the new values.
                Reason = data.Reason;

                // When the incoming Reason equals the current one, SetProperty raises nothing.
                // These explicit notifications still refresh the texts that depend on the name and
                // key.
                RaisePropertyChanged(nameof(Content));
                RaisePropertyChanged(nameof(Description));
            }
        }

        #endregion

        private void OnChooseResult(ImportConflictResult? arg)
        {
            // A null choice leaves the popup open.
            if (!arg.HasValue)
            {
                return;
            }

            // The chosen result is returned under the key nameof(ImportConflictResult) and is not
            // awaited.
            _ = _navigationService.GoBackAsync(new NavigationParameters
            {
                { nameof(ImportConflictResult), arg }
            });
        }
    }
}
