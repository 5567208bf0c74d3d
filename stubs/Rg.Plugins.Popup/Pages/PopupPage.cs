// Stand-in for Rg.Plugins.Popup (not served here): a ContentPage shown over the current screen on the popup stack.
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public event EventHandler BackgroundClicked;

        public PopupPage()
        {
            BackgroundColor = Color.FromHex("#80000000");
        }

        /// <summary>Return true to let the popup close when CloseWhenBackgroundIsClicked is set.</summary>
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        // A popup is not a modal page: by default it does not handle the back button itself (Popup.SendBackPressed closes it).
        protected override bool OnBackButtonPressed() => false;

        protected virtual void OnAppearingAnimationBegin() { }
        protected virtual void OnAppearingAnimationEnd() { }
        protected virtual void OnDisappearingAnimationBegin() { }
        protected virtual void OnDisappearingAnimationEnd() { }

        /// <summary>Host hook: the user tapped outside the popup's content.</summary>
        public void SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (OnBackgroundClicked() && CloseWhenBackgroundIsClicked)
                _ = PopupNavigation.Instance.RemovePageAsync(this);
        }

        internal void SendAppearingAnimationBegin() => OnAppearingAnimationBegin();
        internal void SendAppearingAnimationEnd() => OnAppearingAnimationEnd();
        internal void SendDisappearingAnimationBegin() => OnDisappearingAnimationBegin();
        internal void SendDisappearingAnimationEnd() => OnDisappearingAnimationEnd();
    }
}
