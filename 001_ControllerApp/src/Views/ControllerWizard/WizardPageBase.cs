/*
 * Handles the hardware back button by sending it to the bound view model's cancel command, and
 * pads the header and bottom layouts to the safe area. Both depend on the BindingContext type and
 * on child elements named HeaderView and BottomView. A page without them is left as it is.
 */
using ControllerApp.ViewModels.Authorization;
using ControllerApp.ViewModels.ControllerWizard;
using ControllerApp.Views.Base;
using Serilog;
using Xamarin.Forms;

namespace ControllerApp.Views.ControllerWizard
{
    public class WizardPageBase : BaseEvvirenPage
    {
        public WizardPageBase(ILogger logger) : base(logger)
        {
        }

        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is BaseWizardViewModel vm)
            {
                if (vm.CancelCommand.CanExecute())
                {
                    vm.CancelCommand.Execute();
                }
            }

            if (BindingContext is RegisterPageViewModel regVm)
            {
                if (regVm.CancelCommand.CanExecute(null))
                {
                    regVm.CancelCommand.Execute(null);
                }
            }

            // Returning true marks the back press as handled, so the page never pops on its own.
            // Leaving the page is up to the cancel command.
            return true;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The header gets the top inset as padding and the bottom layout gets the bottom
            // inset, each time the insets change.
            if (propertyName == "SafeAreaInsets")
            {
                if (this.FindByName("HeaderView") is Layout header)
                {
                    header.Padding = new Thickness(0, SafeArea.Top, 0, 0);
                }

                if (this.FindByName("BottomView") is Layout bottom)
                {
                    // The fixed height of 50 is set again on every insets change.
                    bottom.HeightRequest = 50;
                    bottom.Padding = new Thickness(0, 0, 0, SafeArea.Bottom);
                }
            }
        }
    }
}
