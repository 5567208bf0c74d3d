// Stand-in for XamBasePacket (not served here): base view model with IsBusy, error display hooks and Prism lifecycle virtuals.
using System;
using System.Threading.Tasks;
using Prism.Mvvm;
using Prism.Navigation;

namespace XamBasePacket.Bases
{
    public class ViewModelBase : BindableBase, INavigationAware, IInitialize, IInitializeAsync
    {
        private bool _isBusy;
        private string _errorText;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (SetProperty(ref _isBusy, value))
                    OnIsBusyChanged();
            }
        }

        /// <summary>Last error (validation or display) of this view model; null when there is none.</summary>
        public string ErrorText
        {
            get => _errorText;
            set => SetProperty(ref _errorText, value);
        }

        protected virtual void OnIsBusyChanged()
        {
        }

        /// <summary>Base display: keeps the message (or the exception's) in ErrorText. Subclasses show it.</summary>
        public virtual void DisplayError(Exception ex, string errorMessage = null, bool displayError = true)
        {
            ErrorText = errorMessage ?? ex?.Message;
        }

        /// <summary>
        /// Form with named flags (DisplayError(ex, showToast: true), DisplayError(ex, showCancelBtn: true)); goes to the
        /// virtual overload. Generic so that a plain DisplayError(ex) stays unambiguous (it binds here only for a derived
        /// static exception type, with the same result).
        /// </summary>
        public void DisplayError<TException>(TException ex, bool showToast = true, bool showCancelBtn = false)
            where TException : Exception
        {
            DisplayError((Exception)ex, null, showToast);
        }

        /// <summary>The second argument names the source of the error (e.g. "CONTROLLER"); the message is displayed as is.</summary>
        public virtual void DisplayError(string errorMessage, string source)
        {
            DisplayError((Exception)null, errorMessage, true);
        }

        /// <summary>Called when an API call answered 401; a hook for subclasses.</summary>
        public virtual void UnauthorizedApiCall()
        {
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        public virtual Task InitializeAsync(INavigationParameters parameters)
        {
            return Task.CompletedTask;
        }
    }
}
