using ControllerApp.Views.Base;
using Serilog;

namespace ControllerApp.Views.Settings
{
    /// <summary>
    /// Pagina cambio password del software
    /// </summary>
    /// <remarks>
    /// Constructor
    /// </remarks>
    /// <param name="logger">ILogger</param>
    public partial class ChangePasswordPage : BaseEvvirenPage
    {
        /// <summary>
        /// The logger goes to the base page; this page adds no behaviour of its own.
        /// </summary>
        public ChangePasswordPage(ILogger logger)
            : base(logger)
        {
            // Builds the XAML layout, where each eye button reads and toggles the IsPassword flag
            // of its Entry.
            InitializeComponent();
        }
    }
}
