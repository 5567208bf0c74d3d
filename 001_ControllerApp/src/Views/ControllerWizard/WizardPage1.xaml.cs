/*
 * First wizard page; hands the logger to the shared wizard page base, then builds its controls
 * from XAML.
 */
using ControllerApp.Helpers;
using ControllerApp.ViewModels.ControllerWizard;
using Xamarin.Forms;
using ILogger = Serilog.ILogger;

namespace ControllerApp.Views.ControllerWizard
{
    public partial class WizardPage1 : WizardPageBase
    {
        public WizardPage1(ILogger logger) : base(logger)
        {
            // Loads the XAML-declared controls so they exist once construction finishes.
            InitializeComponent();
        }
    }
}
