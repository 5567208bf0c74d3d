/*
 * Sets nested scrolling on a native Android ListView from the ListViewOptions attached value when
 * the effect attaches. It turns nested scrolling off on detach unless the effect is already
 * disposed. Views that are not a ListView are ignored.
 */
using Android.Widget;
using ControllerApp.Droid.Effects;
using ControllerApp.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ListView = Android.Widget.ListView;
using PlatformEffect = Xamarin.Forms.Platform.Android.PlatformEffect;
using View = Android.Views.View;

[assembly: ExportEffect(typeof(ListViewOptionsPlatformEffect), "ListViewOptionsPlatformEffect")]

namespace ControllerApp.Droid.Effects
{
    public class ListViewOptionsPlatformEffect : BaseEffect
    {
        /// <summary>
        /// Null when neither Control nor Container is a ListView, which both handlers check before
        /// use.
        /// </summary>
        private ListView View => Control as ListView ?? Container as ListView;

        protected override void OnAttached()
        {
            if (View != null)
                View.NestedScrollingEnabled = ControllerApp.Effects.ListViewOptions.GetNestedScrolling(Element);
        }

        protected override void OnDetached()
        {
            if (!IsDisposed && View != null)
            {
                View.NestedScrollingEnabled = false;
            }
        }
    }
}
