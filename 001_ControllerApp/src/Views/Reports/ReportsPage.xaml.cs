/*
 * Reports page that hands its injected logger and dialog service on to the quit-confirming base
 * page.
 */
using Acr.UserDialogs;

using ControllerApp.Views.Base;

using Prism.Navigation;

using Serilog;





using Xamarin.Forms;

using Xamarin.Forms.Xaml;



namespace ControllerApp.Views.Reports

{
    public partial class ReportsPage : ConfirmQuitBasePage

    {

        /// <summary>
        /// The base constructor takes the logger first, so the two arguments are passed in swapped
        /// order.
        /// </summary>
        public ReportsPage(IUserDialogs userDialogs, ILogger logger) : base(logger, userDialogs)

        {

            InitializeComponent();

        }

    }

}
