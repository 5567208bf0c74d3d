/*
 * Image renderer built on FFImageLoading's fast CachedImage renderer. It clips center-cropped
 * images to the view's bounds, and a static method registers it for CachedImage through reflection
 * on the Xamarin.Forms registrar.
 */
using Android.Content;
using FFImageLoading.Forms;
using FFImageLoading.Forms.Platform;
using System;
using System.Reflection;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using Rect = Android.Graphics.Rect;
using ImageView = Android.Widget.ImageView;
using ImageSource = Xamarin.Forms.ImageSource;

namespace ControllerApp.Droid.Renderers
{
    public class FFImage_CachedImageRenderer : CachedImageFastRenderer
    {
        public FFImage_CachedImageRenderer(Context context) : base(context)
        {
        }
        public FFImage_CachedImageRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Bounds are local to the view: left 10, top 0, right 110, bottom 50 gives Rect(0, 0,
            // 100, 50). Other scale types clear the clip.
            ClipBounds = GetScaleType() == ScaleType.CenterCrop ? new Rect(0, 0, right - left, bottom - top) : null;
        }

        public static void OverrideDefaultFastRenderer()
        {
            var assembly = typeof(Image).Assembly;
            // Tries two type names for the registrar and takes the first one found.
            var type = assembly.GetType("Xamarin.Forms.Internals.Registrar") ??
                       assembly.GetType("Xamarin.Forms.Registrar");
            var registered = type
                             .GetProperty("Registered", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(type,
                                 null);
            var registerMethod = registered?.GetType()
                                           ?.GetRuntimeMethod("Register",
                                               new[] { typeof(Type), typeof(Type) })
                ;
            // Every later step uses null-conditional calls, so a missing Registered property or
            // Register method leaves the default renderer in place without an error.
            registerMethod?.Invoke(registered, new object[]
            {
                typeof(FFImageLoading.Forms.CachedImage), typeof(FFImage_CachedImageRenderer)
            });
        }
    }
}
