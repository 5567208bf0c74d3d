/*
 * Applies the element's all-caps setting to an AppCompat button when the effect attaches, and
 * turns all-caps back on when it detaches. Any other native view is left alone. The native view is
 * Control when present, else Container.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.AppCompat.Widget;
using ControllerApp.Droid.Effects;
using ControllerApp.Effects;
using ControllerApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XamBasePacket.Helpers;
using View = Android.Views.View;

[assembly: ExportEffect(typeof(ButtonOptionsPlatformEffect), "ButtonOptionsPlatformEffect")]

namespace ControllerApp.Droid.Effects
{
    public class ButtonOptionsPlatformEffect : BaseEffect
    {
        /// <summary>
        /// Gets the control object
        /// </summary>
        private View View => Control ?? Container;

        protected override void OnAttached()
        {
            // Only AppCompatButton exposes SetSupportAllCaps, so other view types are skipped.
            if (View is AppCompatButton btn)
            {
                var isAll = ControllerApp.Effects.ButtonOptions.GetIsAllCaps(Element);
                btn.SetSupportAllCaps(isAll);
            }
        }

        protected override void OnDetached()
        {
            if (View is AppCompatButton btn)
            {
                btn.SetSupportAllCaps(true);
            }
        }
    }
}
