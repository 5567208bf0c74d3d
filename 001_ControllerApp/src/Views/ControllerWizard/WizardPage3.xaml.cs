/*
 * Wizard page whose layout comes from XAML compiled at build time; it hands its logger to the
 * shared wizard page base.
 */
using ControllerApp.ViewModels.ControllerWizard;
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.ControllerWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardPage3 : WizardPageBase
    {
        public WizardPage3(ILogger logger) : base(logger)
        {
            // Creates the XAML-defined controls, so named elements are usable only after this
            // call.
            InitializeComponent();
        }
    }
}
