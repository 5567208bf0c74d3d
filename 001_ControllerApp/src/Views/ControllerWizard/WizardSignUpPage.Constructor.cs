/*
 * Constructs the sign-up wizard page, handing the Serilog logger to the wizard page base before
 * building its XAML-declared layout.
 */
using System.Windows.Input;
using ControllerApp.ViewModels.ControllerWizard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ILogger = Serilog.ILogger;

namespace ControllerApp.Views.ControllerWizard
{
    public partial class WizardSignUpPage : WizardPageBase
    {
        public WizardSignUpPage(ILogger logger) : base(logger)
        {
            // Builds the controls declared in this page's XAML, so named elements are set only
            // after this call.
            InitializeComponent();
        }
    }
}
