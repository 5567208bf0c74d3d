/*
 * Wizard page that hands its logger to WizardPageBase, then builds its XAML-defined layout.
 */
using System.Runtime.CompilerServices;
using Serilog;
using Xamarin.Forms;

namespace ControllerApp.Views.ControllerWizard
{
	public partial class WizardWiFiDirectPage : WizardPageBase
	{
		public WizardWiFiDirectPage(ILogger logger) : base(logger) => InitializeComponent();
	}
}
