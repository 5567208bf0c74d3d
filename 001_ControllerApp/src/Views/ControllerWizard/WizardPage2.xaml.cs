/*
 * A wizard page whose layout comes from compiled XAML and whose logger goes to the base class.
 */
using ControllerApp.Views.ControllerWizard;
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.ControllerWizard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WizardPage2 : WizardPageBase
	{
		public WizardPage2(ILogger logger)
			: base(logger)
		{
			// Loads the compiled XAML layout; this runs after the base constructor has received
			// the logger.
			InitializeComponent();
		}
	}
}
