/*
 * Recolors or hides the row dividers of a native ListView from the TableOptions separator color,
 * and restores the saved divider and height on detach unless disposed. Transparent removes the
 * divider entirely. Any other non-default color becomes a 2-pixel ColorDrawable divider.
 */
using Android.Graphics.Drawables;
using Android.Widget;
using ControllerApp.Droid.Effects;
using ControllerApp.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ListView = Android.Widget.ListView;
using PlatformEffect = Xamarin.Forms.Platform.Android.PlatformEffect;
using View = Android.Views.View;

[assembly: ExportEffect(typeof(TableOptionsPlatformEffect), "TableOptionsPlatformEffect")]

namespace ControllerApp.Droid.Effects
{
    public class TableOptionsPlatformEffect : BaseEffect
    {
        private Drawable _defaultDivider;
        private int _defaultDividerHeight;

        private View View => Control ?? Container;


        protected override void OnAttached()
        {
            if (View is ListView template)
            {
                var sepColor = TableOptions.GetSeparatorColor(Element);
                if (sepColor != default(Xamarin.Forms.Color))
                {
                    // The original divider is saved only when a separator color is set, just
                    // before it is replaced.
                    _defaultDivider = template.Divider;
                    _defaultDividerHeight = template.DividerHeight;

                    if (sepColor == Xamarin.Forms.Color.Transparent)
                    {
                        template.Divider = null;
                        // A null drawable with height 0 leaves no gap between rows, and the return
                        // skips the colored divider.
                        template.DividerHeight = 0;
                        return;
                    }
                    template.Divider = new ColorDrawable(sepColor.ToAndroid());
                    template.DividerHeight = (int)2;
                }
            }
        }

        protected override void OnDetached()
        {
            if (!IsDisposed)
            {
                if (View is ListView template)
                {
                    template.Divider = _defaultDivider;
                    template.DividerHeight = _defaultDividerHeight;
                }
            }
        }
    }
}
