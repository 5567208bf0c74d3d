using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ControllerApp.Interfaces;
using Xamarin.Forms;
using ISwipeItem = ControllerApp.Interfaces.ISwipeItem;

namespace ControllerApp.Controls
{
	/// <summary>
	/// SwipeGridView.
	/// </summary>
	public class SwipeGridView : Grid
	{
		/// <summary>
		/// The delete command property.
		/// </summary>
		public static readonly BindableProperty DeleteCommandProperty =
			BindableProperty.Create(nameof(DeleteCommand), typeof(ICommand), typeof(SwipeGridView), null);

		/// <summary>
		/// The rename command property.
		/// </summary>
		public static readonly BindableProperty RenameCommandProperty =
			BindableProperty.Create(nameof(RenameCommand), typeof(ICommand), typeof(SwipeGridView), null);

		/// <summary>
		/// The token source
		/// </summary>
		protected CancellationTokenSource TokenSource = new CancellationTokenSource();

		/// <summary>
		/// The is swiping
		/// </summary>
		protected bool IsSwiping;

		/// <summary>
		/// The translated x
		/// </summary>
		protected double TranslatedX;

		/// <summary>
		/// The translated y
		/// </summary>
		protected double TranslatedY;

		/// <summary>
		/// The parent function
		/// </summary>
		protected Func<View> ParentFunc;

		/// <summary>
		/// The menus function
		/// </summary>
		protected Func<View[]> MenusFunc;

		/// <summary>
		/// Enables the menu and gets / sets it.
		/// </summary>
		/// <value>The is menu enabled.</value>
		public bool IsMenuEnabled { get; set; } = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="SwipeGridView"/> class.
		/// </summary>
		public SwipeGridView()
		{
		}

		/// <summary>
		/// Called when [binding context changed].
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Only items that implement ISwipeItem carry a swiped state; any other context leaves
			// the menus where they are.
			if (!(BindingContext is ISwipeItem item)) { return; }

			// MenusFunc and ParentFunc are invoked without a null check, so a subclass must assign
			// both before a binding context arrives.
			View[] menus = MenusFunc();
			if (!menus.Any()) { return; }

			var parent = ParentFunc();
			// Recycled rows get a new context, so the menu position is brought in line with
			// item.IsSwiped without animation: shown when the item is swiped but the first menu
			// still sits right of zero, hidden when it is not swiped but sits left of zero.
			if (item.IsSwiped)
			{
				if (menus[0].TranslationX > 0)
				{
					ShowMenu(parent, BindingContext, false, menus);
				}
			}
			else if (menus[0].TranslationX < 0)
			{
				HideMenu(parent, BindingContext, false, menus);
			}
		}

		/// <summary>
		/// Gets / sets the delete command.
		/// </summary>
		/// <value>The delete command.</value>
		public ICommand DeleteCommand
		{
			get => (ICommand)GetValue(DeleteCommandProperty);
			set => SetValue(DeleteCommandProperty, value);
		}

		/// <summary>
		/// Gets / sets the rename command.
		/// </summary>
		/// <value>The rename command.</value>
		public ICommand RenameCommand
		{
			get => (ICommand)GetValue(RenameCommandProperty);
			set => SetValue(RenameCommandProperty, value);
		}

		/// <summary>
		/// Pans the gesture recognizer on pan updated.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="PanUpdatedEventArgs"/> instance containing the event data.</param>
		protected virtual void PanGestureRecognizer_OnPanUpdated(object sender, PanUpdatedEventArgs e)
		{
			if (!IsMenuEnabled) { return; }
			var parent = ParentFunc();

			// Each pan update cancels the pending swipe-end wait started by the previous update,
			// so only the last update in a burst reaches ShowMenu or HideMenu.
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
					// TotalX is already cumulative for the gesture, so it is assigned on every
					// Running update; only its sign is used afterwards.
					TranslatedX = e.TotalX;
					TranslatedY = e.TotalY;
				}
				catch (Exception)
				{
					// Nothing to do...
				}
			}

			// Started without awaiting; the outcome arrives later and is dropped if a newer update
			// cancels it.
			IsSwipeEnded(parent, parent.BindingContext, TokenSource.Token, MenusFunc()).ConfigureAwait(false);
		}

		/// <summary>
		/// Determines the swipe ended.
		/// </summary>
		/// <returns>The task.</returns>
		/// <param name="container">Container.</param>
		/// <param name="binding">Binding.</param>
		/// <param name="token">Token.</param>
		/// <param name="views">Views.</param>
		protected virtual async Task IsSwipeEnded(View container, object binding, CancellationToken token, params View[] views)
		{
			try
			{
				IsSwiping = true;

				// This short wait is the debounce window: 75 ms on Android, 35 ms elsewhere. A
				// cancelled token throws here before any menu change.
				await Task.Delay(Device.RuntimePlatform == "Android" ? 75 : 35, token);

				// A net leftward drag (negative X) opens the menu; zero or rightward closes it.
				if (TranslatedX < 0)
				{
					await ShowMenu(container, binding, true, views);
				}
				else
				{
					await HideMenu(container, binding, true, views);
				}

				// TranslatedX is cleared only after a completed wait; TranslatedY is never reset
				// here.
				TranslatedX = 0;
				IsSwiping = false;
			}
			catch (TaskCanceledException)
			{
				// After cancellation IsSwiping stays true, so the next pan update cancels again
				// and replaces the token source.
				IsSwiping = true;
			}
		}

		/// <summary>
		/// Shows the menu.
		/// </summary>
		/// <returns>The menu.</returns>
		/// <param name="container">The container.</param>
		/// <param name="animation">If set to <c>true</c> animation.</param>
		/// <param name="menus">Menus.</param>
		protected virtual Task ShowMenu(View container, object binding, bool animation = true, params View[] menus)
		{
			// The base versions only record the state on the item and finish at once; positioning
			// and animation of the views are left to overrides.
			if (binding is ISwipeItem item)
			{
				item.IsSwiped = true;
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// Hides the menu.
		/// </summary>
		/// <returns>The menu.</returns>
		/// <param name="container">The container.</param>
		/// <param name="animation">If set to <c>true</c> animation.</param>
		/// <param name="menus">Menus.</param>
		protected virtual Task HideMenu(View container, object binding, bool animation = true, params View[] menus)
		{
			if (binding is ISwipeItem item)
			{
				item.IsSwiped = false;
			}

			return Task.CompletedTask;
		}
	}
}
