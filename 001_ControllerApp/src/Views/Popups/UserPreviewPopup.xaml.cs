/*
 * Shows a popup with a user's photo, name, company and department, then closes it after a delay.
 * The constructor fills the view from the options and keeps them for later. When the appearing
 * animation ends, a timer starts for DelayTime seconds. The timer then removes the popup if it is
 * still on the popup stack. When the popup disappears, the optional Callback runs.
 */
using System;
using ControllerApp.Views.Base;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Linq;
using ControllerApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    public class UserPreviewPopupOptions
    {
        public string UserFullName { get; set; }
        public string Department { get; set; }
        public string Company { get; set; }
        public string Photo { get; set; }
        public Action Callback { get; set; }
        /// <summary>
        /// Seconds before the popup closes itself; null means one second.
        /// </summary>
        public double? DelayTime { get; set; }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPreviewPopup : BasePopupPage
    {
        private readonly UserPreviewPopupOptions _options;

        public UserPreviewPopup(UserPreviewPopupOptions options)
        {
            _options = options;
            
            InitializeComponent();

            // A null or empty Photo falls back to the large placeholder image.
            UserPhoto.Source = !string.IsNullOrEmpty(options.Photo)
                ? options.Photo
                : ImageNameHelper.UserImagePlaceholderLarge;
            UserNameLbl.Text = options.UserFullName;
            CompanyLbl.Text = options.Company;
            DepartmentLbl.Text = options.Department;
        }

        bool DelayTimerCallback()
        {
            // Removal happens only while this popup is still on the stack, so a popup closed
            // before the timer fires is not removed again.
            if (PopupNavigation.Instance.PopupStack.Any() &&
                PopupNavigation.Instance.PopupStack.Contains(this))
            {
                PopupNavigation.Instance.RemovePageAsync(this);
            }

            // Returning false tells Device.StartTimer not to repeat, so this runs once.
            return false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The photo takes a third of the allocated height, so a height of 600 gives 200.
            UserPhoto.HeightRequest = height / 3;

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearingAnimationEnd()
        {
            Device.StartTimer(TimeSpan.FromSeconds(_options.DelayTime ?? 1), DelayTimerCallback);

            base.OnAppearingAnimationEnd();
        }

        protected override void OnDisappearing()
        {
            // A null Callback is skipped.
            _options?.Callback?.Invoke();

            base.OnDisappearing();
        }
    }
}
