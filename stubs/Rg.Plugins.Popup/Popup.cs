// Stand-in for Rg.Plugins.Popup's Android part (not served here): Popup.Init shows pushed popups on the platform (renderers and effects); SendBackPressed gives an open popup the back button first.
using System;
using System.Linq;
using Android.Content;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Platform.Android;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        private static Context _context;

        public static void Init(Context context)
        {
            var first = _context == null;
            _context = context ?? throw new ArgumentNullException(nameof(context));
            if (!first) return;
            PopupNavigation.Instance.Pushed += (s, e) => Platform.CreateRendererWithContext(e.Page, _context);
            PopupNavigation.Instance.Popped += (s, e) => Platform.GetRenderer(e.Page)?.Dispose();
        }

        // With a popup open: the top popup gets the back button (its OnBackButtonPressed returning true keeps it open),
        // otherwise it is closed; true is returned. With none open the handler runs and false is returned.
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed())
                _ = PopupNavigation.Instance.RemovePageAsync(top);
            return true;
        }
    }
}
