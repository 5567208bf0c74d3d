/*
 * Tints the magnifier icon inside a native SearchView with the SearchBarOptions bar tint color,
 * and clears that tint on detach. The icon is found by resolving the platform id name
 * search_mag_icon through the view's resources. _tintSet records that a tint was applied, so
 * OnDetached only clears a filter it set.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using ControllerApp.Effects;
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using ControllerApp.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;
using PlatformEffect = Xamarin.Forms.Platform.Android.PlatformEffect;
using ResourceConstant = Android.Resource;
using SearchView = Android.Widget.SearchView;
using View = Android.Views.View;

[assembly: ExportEffect(typeof(SearchBarPlatformEffect), "SearchBarPlatformEffect")]

namespace ControllerApp.Droid.Effects
{
    public class SearchBarPlatformEffect : PlatformEffect
    {
        private bool _tintSet;

        private SearchView View => (Control ?? Container) as SearchView;

        protected override void OnAttached()
        {
            if (View == null)
            {
                return;
            }

            var color = SearchBarOptions.GetBarTintColor(this.Element);
            // Color.Default means no tint, and the icon keeps its normal look.
            if (color != Xamarin.Forms.Color.Default)
            {
                var immg = View?.FindViewById(View.Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null)) as ImageView;
                immg?.SetColorFilter(color.ToAndroid());
                // Set even when the icon lookup returns null. In that case the null-conditional
                // calls skip both SetColorFilter and ClearColorFilter.
                _tintSet = true;
            }
        }

        protected override void OnDetached()
        {
            if (View == null)
            {
                return;
            }

            if (_tintSet)
            {
                var immg = View?.FindViewById(View.Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null)) as ImageView;
                immg?.ClearColorFilter();
                _tintSet = false;
            }
        }
    }
}
