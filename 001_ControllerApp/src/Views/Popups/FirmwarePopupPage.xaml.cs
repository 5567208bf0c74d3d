/*
 * Popup that fakes firmware-update progress: each OtaProgressInvoke event fills the progress bar
 * linearly over 60 seconds, then publishes OtaProgressFinished for other listeners. The
 * subscription made at construction is dropped either when the page disappears or when it is
 * destroyed.
 */
using ControllerApp.Controls;
using ControllerApp.Events;
using ControllerApp.Models.WebApi;
using Prism.Events;
using Prism.Navigation;

using System;

using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirmwarePopupPage : Base.BasePopupPage, IDestructible
    {
        private readonly IEventAggregator _eventAggregator;

        public FirmwarePopupPage(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            InitializeComponent();
            _eventAggregator.GetEvent<OtaProgressInvoke>().Subscribe(OnUpdateStarted);
        }

        private async void OnUpdateStarted()
        {
            try
            {
                // Reset first so a repeated invoke restarts the fill from empty.
                ProgressBar.Progress = 0;
                // 60 seconds converts to 60000 milliseconds, the animation length.
                await ProgressBar.ProgressTo(1, (uint) TimeSpan.FromSeconds(60).TotalMilliseconds, Easing.Linear);
            }
            finally
            {
                // Runs even if the animation throws, so listeners still get the finished signal.
                _eventAggregator.GetEvent<OtaProgressFinished>().Publish();
            }
        }

        public void Destroy()
        {
            _eventAggregator.GetEvent<OtaProgressInvoke>().Unsubscribe(OnUpdateStarted);
        }

        protected override void OnDisappearing()
        {
            _eventAggregator.GetEvent<OtaProgressInvoke>().Unsubscribe(OnUpdateStarted);
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the popup cannot be dismissed
            // with the back button.
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            // False keeps the popup open when the area outside it is tapped.
            return false;
        }
    }
}
