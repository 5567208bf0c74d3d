/*
 * Exposes whether the page is wider than tall through the bindable IsLandscape property,
 * recomputed from each new allocated size so XAML can bind to it; the dialogs and logger go
 * straight to the base page.
 */
using Acr.UserDialogs;
using ControllerApp.Resources;
using ControllerApp.Views.Base;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ControllerApp.Views
{
    public partial class ControlPanelPage : ConfirmQuitBasePage
    {
        /// <summary>
        /// Last size handled, both starting at zero.
        /// </summary>
        private double width;
        private double height;

        public static readonly BindableProperty IsLandscapeProperty =
            BindableProperty.Create(nameof(IsLandscape), typeof(bool), typeof(ControlPanelPage));

        public ControlPanelPage(IUserDialogs userDialogs, ILogger logger) : base(logger, userDialogs)
        {
            InitializeComponent();
        }

        public bool IsLandscape
        {
            get => (bool) GetValue(IsLandscapeProperty);
            set => SetValue(IsLandscapeProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Repeated calls with an unchanged size return early, leaving IsLandscape untouched.
            if (width == this.width && height == this.height)
            {
                return;
            }

            this.width = width;
            this.height = height;
            // For example, 800 by 480 gives true, while a square size gives false.
            IsLandscape = width > height;
        }
    }
}
