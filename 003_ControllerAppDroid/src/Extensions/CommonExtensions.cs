/*
 * Extension methods that turn a Xamarin.Forms TextAlignment into its Android equivalent, either as
 * a view text alignment or as horizontal gravity flags. Both map Start, End and Center directly
 * and send any other value to a neutral fallback.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;

using AndroidViews = Android.Views;
using XForms = Xamarin.Forms;

namespace ControllerApp.Droid.Extensions
{
    public static class CommonExtensions
    {
        
        /// <summary>
        /// Converting TextAlignment to UI TextAlignment
        /// </summary>
        /// <param name="alignment">TextAlignment from Forms</param>
        /// <returns>Android text alignment</returns>
        public static AndroidViews.TextAlignment ToUiTextAlignment(this XForms.TextAlignment alignment)
        {
            switch (alignment)
            {
                case XForms.TextAlignment.Start:
                    return AndroidViews.TextAlignment.TextStart;
                case XForms.TextAlignment.End:
                    return AndroidViews.TextAlignment.TextEnd;
                case XForms.TextAlignment.Center:
                    return AndroidViews.TextAlignment.Center;
                default:
                    // Values outside the three known cases inherit the parent's alignment.
                    return AndroidViews.TextAlignment.Inherit;
            }
        }
        /// <summary>
        /// Center maps to CenterHorizontal rather than full Center, so only the horizontal axis is
        /// requested. Unknown values give NoGravity.
        /// </summary>
        public static  GravityFlags ToHorizontalGravity(this XForms.TextAlignment alignment)
        {
            switch (alignment)
            {
                case XForms.TextAlignment.Start:
                    return GravityFlags.Start;
                case XForms.TextAlignment.End:
                    return GravityFlags.End;
                case XForms.TextAlignment.Center:
                    return GravityFlags.CenterHorizontal;
                default:
                    return GravityFlags.NoGravity;
            }
        }
    }
}
