/*
 * A list cell base that turns horizontal pan gestures into showing or hiding a swipe menu. Each
 * pan update records the net horizontal drag, cancels any pending decision and starts a new short
 * delayed one, so only an update followed by a quiet period actually runs ShowMenu or HideMenu.
 * The base ShowMenu and HideMenu only set IsSwiped on an ISwipeItem binding context; derived cells
 * add the animations. Derived cells must assign ParentFunc and MenusFunc before a binding change
 * or a pan arrives, since both are invoked without null checks.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ControllerApp.Interfaces;
using ISwipeItem = ControllerApp.Interfaces.ISwipeItem;
using Xamarin.Forms;
#pragma warning disable 618

namespace ControllerApp.Views.Cells
{
    public class SwipeMenuCell : ViewCell
    {
        /// <summary>
        /// True while a delayed show/hide decision is pending; the pan handler uses it to decide
        /// whether to cancel that decision.
        /// </summary>
        protected bool IsSwiping;
        protected double TranslatedX;
        protected double TranslatedY;

        public bool IsMenuEnabled { get; set; } = true;

        /// <summary>
        /// Replaced with a fresh source each time a pending decision is cancelled, so every new
        /// delay gets an uncancelled token.
        /// </summary>
        protected CancellationTokenSource TokenSource = new CancellationTokenSource();

        /// <summary>
        /// Returns the view that slides and fades; MenusFunc returns the menu buttons in the order
        /// the derived animations index them.
        /// </summary>
        protected Func<View> ParentFunc;


        protected Func<View[]> MenusFunc;


        /// <summary>
        /// Reused cells can receive an item whose IsSwiped differs from the current visuals, so the
        /// menu is moved without animation to match. A positive TranslationX on the first button is
        /// read as hidden and a negative one as shown.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is ISwipeItem swipeItem)
            {
                //Alteração do Swipe pelo Binding (por exemplo, MVVM)

                var menus = MenusFunc.Invoke();

                // A cell with no menu buttons has nothing to sync, and this also guards the
                // menus[0] access below.
                if (!menus.Any())
                    return;

                var parent = ParentFunc.Invoke();

                if (swipeItem.IsSwiped)
                {
                    if (menus[0].TranslationX > 0)
                    {
                        ShowMenu(parent, BindingContext, false, menus);
                    }
                }
                else
                {
                    if (menus[0].TranslationX < 0)
                    {
                        HideMenu(parent, BindingContext, false, menus);
                    }
                }
            }
        }

        public static readonly BindableProperty DeleteCommandProperty =
            BindableProperty.Create(nameof(DeleteCommand), typeof(ICommand), typeof(SwipeMenuCell));

        public ICommand DeleteCommand
        {
            get => (ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        public static readonly BindableProperty RenameCommandProperty =
            BindableProperty.Create(nameof(RenameCommand), typeof(ICommand), typeof(SwipeMenuCell));

        public ICommand RenameCommand
        {
            get => (ICommand)GetValue(RenameCommandProperty);
            set => SetValue(RenameCommandProperty, value);
        }

        public static readonly BindableProperty CloneCommandProperty =
            BindableProperty.Create(nameof(CloneCommand), typeof(ICommand), typeof(SwipeMenuCell));

        public ICommand CloneCommand
        {
            get => (ICommand)GetValue(CloneCommandProperty);
            set => SetValue(CloneCommandProperty, value);
        }

        /// <summary>
        /// Debounces pan updates: for example, a drag whose latest TotalX is -40 ends in ShowMenu,
        /// and one at +10 ends in HideMenu, but only after updates stop for the delay.
        /// </summary>
        protected virtual void PanGestureRecognizer_OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (!IsMenuEnabled)
                return;

            var parent = ParentFunc.Invoke();

            // Only a pending, not-yet-cancelled decision is cancelled; the disposed source is
            // swapped out before the new call reads Token.
            if (!TokenSource.IsCancellationRequested && IsSwiping)
            {
                TokenSource.Cancel();
                TokenSource.Dispose();
                TokenSource = new CancellationTokenSource();
            }

            if (e.StatusType == GestureStatus.Running)
            {
                try
                {
                    // TotalX is cumulative for the gesture, so the latest value is the net drag:
                    // a net leftward drag ends as "show" and anything else as "hide".
                    TranslatedX = e.TotalX;
                    TranslatedY += e.TotalY;
                }
                catch (Exception)
                {
                }
            }

            // Not awaited, so the handler returns at once and each update starts its own delayed
            // decision.
            IsSwipeEnded(parent, parent.BindingContext, TokenSource.Token, MenusFunc.Invoke()).ConfigureAwait(false);
        }

        protected virtual async Task IsSwipeEnded(View container, object binding, CancellationToken token,
            params View[] views)
        {
            try
            {
                IsSwiping = true;

                // Waits 75 ms on Android and 35 ms elsewhere; if another update cancels the token
                // first, Task.Delay throws and no menu change happens.
                await Task.Delay(Device.RuntimePlatform == Device.Android ? 75 : 35, token);

                if (TranslatedX < 0)
                {
                    await ShowMenu(container, binding, true, views);
                }
                else
                {
                    await HideMenu(container, binding, true, views);
                }

                TranslatedX = 0;
                IsSwiping = false;
            }
            catch (TaskCanceledException)
            {
                IsSwiping = true;
            }
        }

        /// <summary>
        /// Only records the state on the item and completes at once; derived overrides await it
        /// together with their animations via Task.WhenAll.
        /// </summary>
        protected virtual Task ShowMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            if (binding is ISwipeItem swipeItem)
            {
                swipeItem.IsSwiped = true;
            }

            return Task.CompletedTask;
        }

        protected virtual Task HideMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            if (binding is ISwipeItem swipeItem)
            {
                swipeItem.IsSwiped = false;
            }

            return Task.CompletedTask;
        }
    }
}
