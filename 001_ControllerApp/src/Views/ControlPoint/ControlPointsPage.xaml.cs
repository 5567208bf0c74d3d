using Acr.UserDialogs;
using ControllerApp.Views.Base;
using Serilog;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.ControlPoint
{
    /// <summary>
    /// Control points list page.
    /// </summary>
    public partial class ControlPointsPage : ConfirmQuitBasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlPointsPage"/> class.
        /// </summary>
        public ControlPointsPage(IUserDialogs userDialogs, ILogger logger) : base(logger, userDialogs)
        {
            // Builds the XAML tree, including the bindings to the view model that Prism's
            // ViewModelLocator autowires, so it must run before the page is shown.
            InitializeComponent();
        }
    }
}
