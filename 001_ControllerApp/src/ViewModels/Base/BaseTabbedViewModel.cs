/*
 * Adds Prism's IActiveAware to the shared view model base so that a tab can be told whether it is
 * the active one, with every change of IsActive announced through IsActiveChanged.
 */
using Acr.UserDialogs;
using Prism;
using Serilog;
using System;

namespace ControllerApp.ViewModels.Base
{
    public class BaseTabbedViewModel : EvvirenViewModelBase, IActiveAware
    {
        private bool _isActive;

        public BaseTabbedViewModel(IUserDialogs dialogs, ILogger logger = null)
            : base(dialogs, logger)
        {
        }

        #region Properties
        public bool IsActive
        {
            get => _isActive;
            // SetProperty runs the callback only when the value really changes, so setting the
            // same state twice raises IsActiveChanged once.
            set => SetProperty(ref _isActive, value, RaiseIsActiveChanged);
        }
        #endregion

        #region Events
        public event EventHandler IsActiveChanged;
        #endregion

        #region EventCallers
        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
