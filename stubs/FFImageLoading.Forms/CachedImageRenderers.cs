// Stand-in for FFImageLoading.Forms' Android renderers (not served here): Init registers the CachedImage renderer; the renderers keep the image's aspect as the scale type of a native ImageView and follow the element's bounds.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<CachedImage, ImageView>
    {
        public CachedImageRenderer(Context context) : base(context)
        {
        }

        // Registers the renderer for CachedImage: the fast one (the image view itself) or the one wrapping an image view.
        public static void Init(bool? enableFastRenderer)
        {
            Registrar.Registered.Register(typeof(CachedImage), enableFastRenderer == true ? typeof(CachedImageFastRenderer) : typeof(CachedImageRenderer));
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CachedImage> e)
        {
            base.OnElementChanged(e);
            if (Control == null) SetNativeControl(new ImageView(Context));
            if (e.NewElement != null) CachedImageNative.Apply(Control, e.NewElement);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            CachedImageNative.Apply(Control, Element);
        }
    }

    public class CachedImageFastRenderer : ImageView, IVisualElementRenderer, IEffectControlProvider
    {
        public CachedImageFastRenderer(Context context) : base(context)
        {
        }

        public CachedImageFastRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(Android.App.Application.Context)
        {
        }

        public CachedImage Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        public void SetElement(VisualElement element)
        {
            if (Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                Element.EffectControlProvider = null;
            }
            Element = (CachedImage)element;
            if (Element == null) return;
            Element.PropertyChanged += OnElementPropertyChanged;
            CachedImageNative.Apply(this, Element);
            Element.EffectControlProvider = this;
            UpdateLayout();
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
                platformEffect.SetControl(this);
        }

        private void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CachedImageNative.Apply(this, Element);
            if (e.PropertyName == VisualElement.XProperty.PropertyName || e.PropertyName == VisualElement.YProperty.PropertyName ||
                e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
                UpdateLayout();
        }

        // The element's bounds (device-independent units) become the view's, in pixels.
        private void UpdateLayout()
        {
            if (Element.Width < 0 || Element.Height < 0) return;
            var density = Device.Info?.ScalingFactor ?? 1;
            int Px(double value) => (int)Math.Round(value * density);
            Layout(Px(Element.X), Px(Element.Y), Px(Element.X + Element.Width), Px(Element.Y + Element.Height));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                Element.EffectControlProvider = null;
                if (Xamarin.Forms.Platform.Android.Platform.GetRenderer(Element) == this)
                    Xamarin.Forms.Platform.Android.Platform.SetRenderer(Element, null);
            }
            base.Dispose(disposing);
        }
    }

    internal static class CachedImageNative
    {
        // The element's aspect as the native scale type.
        public static void Apply(ImageView view, CachedImage image)
        {
            view.SetScaleType(image.Aspect == Aspect.AspectFill ? ImageView.ScaleType.CenterCrop
                : image.Aspect == Aspect.Fill ? ImageView.ScaleType.FitXy
                : ImageView.ScaleType.FitCenter);
        }
    }
}
