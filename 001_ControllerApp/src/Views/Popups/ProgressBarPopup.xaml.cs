/*
 * Fills a popup's progress bar linearly whenever a ProgressStart event arrives, then publishes
 * ProgressFinished. Destroy marks the run as cancelled, stops the animation and unsubscribes, so a
 * torn-down popup sends no completion.
 */
using ControllerApp.Events;
using Prism.Events;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressBarPopup : Base.BasePopupPage, IDestructible
    {
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Set only by Destroy.
        /// </summary>
        private bool _isCanceled;
        public ProgressBarPopup(IEventAggregator eventAggregator)
        {
            InitializeComponent();

            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<ProgressStart>().Subscribe(StartProgress);
        }

        /// <summary>
        /// displayTime is the fill length in milliseconds; 3000 moves the bar to full over three
        /// seconds.
        /// </summary>
        private async void StartProgress(uint displayTime)
        {
            try
            {
                await Progress.ProgressTo(1, displayTime, Easing.Linear);
            }
            finally
            {
                // The finally block runs even if the animation is aborted, so this flag keeps a
                // cancelled run from reporting completion.
                if (!_isCanceled)
                {
                    _eventAggregator.GetEvent<ProgressFinished>().Publish();
                }
            }
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// Returning true consumes the back button, so the user cannot close the popup this way.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        public void Destroy()
        {
            _isCanceled = true;
            Progress.AbortAnimation("Progress");
            _eventAggregator.GetEvent<ProgressStart>().Unsubscribe(StartProgress);
        }
    }
}
