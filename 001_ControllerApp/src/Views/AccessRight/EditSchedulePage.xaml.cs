/*
 * Turns a horizontal pan on either of two rows into a swipe menu that opens or closes once the pan
 * goes quiet. Each pan update records the drag and restarts a short delayed check. Both rows share
 * one cancellation source, so an update on either row cancels whichever check is still waiting.
 * When a check survives its delay, it slides the row and its delete button to the open or closed
 * position.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.AccessRight
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSchedulePage : ContentPage
    {

        /// <summary>
        /// Set while a delayed check is pending, so the next pan update knows it must cancel that
        /// check first.
        /// </summary>
        protected bool IsSwiping;

        protected double TranslatedX;
        protected double TranslatedY;
        /// <summary>
        /// Replaced after every cancellation because a cancelled source cannot be reset.
        /// </summary>
        protected CancellationTokenSource TokenSource = new CancellationTokenSource();

        public EditSchedulePage()
        {
            InitializeComponent();
        }

        private void FirstItemPanGestureUpdated(object sender, PanUpdatedEventArgs e)
        {

            var imageBase = Content1;

            // Debounce step: a new pan update abandons the pending check so only the latest one
            // can act.
            if (!this.TokenSource.IsCancellationRequested && this.IsSwiping)
            {
                this.TokenSource.Cancel();
                this.TokenSource.Dispose();
                this.TokenSource = new CancellationTokenSource();
            }

            if (e.StatusType == GestureStatus.Running)
            {
                try
                {
                    // TotalX is cumulative for the gesture, so the latest value is the net drag;
                    // any net leftward drag (negative) shows the menu.
                    this.TranslatedX = e.TotalX;
                    this.TranslatedY += e.TotalY;

                }
                catch (Exception)
                {

                }
            }

            // Not awaited, so the handler returns at once; every update, including Started and
            // Completed, schedules a fresh check.
            this.IsSwipeEnded(imageBase, imageBase.BindingContext, this.TokenSource.Token, this.DeleteButton1).ConfigureAwait(false);

        }

        private void SecondItemPanGestureUpdated(object sender, PanUpdatedEventArgs e)
        {

            var imageBase = Content2;

            if (!this.TokenSource.IsCancellationRequested && this.IsSwiping)
            {
                this.TokenSource.Cancel();
                this.TokenSource.Dispose();
                this.TokenSource = new CancellationTokenSource();
            }

            if (e.StatusType == GestureStatus.Running)
            {
                try
                {
                    this.TranslatedX = e.TotalX;
                    this.TranslatedY += e.TotalY;

                }
                catch (Exception)
                {

                }
            }

            this.IsSwipeEnded(imageBase, imageBase.BindingContext, this.TokenSource.Token, this.DeleteButton2).ConfigureAwait(false);

        }

        /// <summary>
        /// Waits, then opens or closes the menu from the sign of the last recorded drag; views[0]
        /// is the menu button moved alongside the container.
        /// </summary>
        private async Task IsSwipeEnded(View container, object binding, CancellationToken token, params View[] views)
        {
            try
            {
                this.IsSwiping = true;

                // A later pan update cancels this token and ends the wait with
                // TaskCanceledException, so the menu code below is skipped.
                await Task.Delay(Device.RuntimePlatform == "Android" ? 75 : 35, token);

                // A drag ending at TotalX -40 opens the menu; one ending at 0 or +20 closes it.
                if (this.TranslatedX < 0)
                {
                    await this.ShowMenu(container, binding, true, views);
                }
                else
                {
                    await this.HideMenu(container, binding, true, views);
                }

                // Cleared so a later update without a Running value is treated as a close.
                this.TranslatedX = 0;

                this.IsSwiping = false;
            }
            catch (TaskCanceledException)
            {
                IsSwiping = true;
            }
        }

        private Task ShowMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            // Fades the row to 30% and slides it 150 left while the button slides to 0, all over
            // 150 ms or instantly without animation.
            return Task
                .WhenAll(container.FadeTo(0.3, (uint)(animation ? 150 : 0)),
                        container.TranslateTo(-150, 0, (uint)(animation ? 150 : 0)),
                        menus[0].TranslateTo(0, 0, (uint)(animation ? 150 : 0)));
        }

        private Task HideMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            // Reverses ShowMenu: full opacity, row back to 0, button out to 150.
            return Task
                .WhenAll(container.FadeTo(1, (uint)(animation ? 150 : 0)),
                        container.TranslateTo(0, 0, (uint)(animation ? 150 : 0)),
                        menus[0].TranslateTo(150, 0, (uint)(animation ? 150 : 0)));
        }
    }
}
