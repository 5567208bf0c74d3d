/*
 * Final wizard page that builds its UI from XAML and cannot be left with the hardware back button.
 */
using ControllerApp.Helpers;
using ControllerApp.Resources;
using ControllerApp.ViewModels.ControllerWizard;
using Serilog;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.ControllerWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardFinishPage : WizardPageBase
    {

        public WizardFinishPage(ILogger logger) :base(logger)
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so Xamarin.Forms does not pop this
            // page.
            return true;
        }
    }
}
