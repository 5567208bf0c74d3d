using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ControllerApp.Controls
{
	/// <summary>
	/// Public copy of Xamarin.Forms' internal FontElement: shared font properties for IFontElement
	/// views. Each change is passed to the view's matching IFontElement callback.
	/// </summary>
	public static class PublicFontElement
	{
		public static readonly BindableProperty FontFamilyProperty =
			BindableProperty.Create("FontFamily", typeof(string), typeof(IFontElement), default(string),
				propertyChanged: OnFontFamilyChanged);

		/// <summary>
		/// Unset, the size comes from the view's FontSizeDefaultValueCreator.
		/// </summary>
		public static readonly BindableProperty FontSizeProperty =
			BindableProperty.Create("FontSize", typeof(double), typeof(IFontElement), -1.0,
				propertyChanged: OnFontSizeChanged,
				defaultValueCreator: FontSizeDefaultValueCreator);

		public static readonly BindableProperty FontAttributesProperty =
			BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(IFontElement), FontAttributes.None,
				propertyChanged: OnFontAttributesChanged);

		private static void OnFontFamilyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((IFontElement)bindable).OnFontFamilyChanged((string)oldValue, (string)newValue);
		}

		private static void OnFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((IFontElement)bindable).OnFontSizeChanged((double)oldValue, (double)newValue);
		}

		private static object FontSizeDefaultValueCreator(BindableObject bindable)
		{
			return ((IFontElement)bindable).FontSizeDefaultValueCreator();
		}

		private static void OnFontAttributesChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((IFontElement)bindable).OnFontAttributesChanged((FontAttributes)oldValue, (FontAttributes)newValue);
		}
	}
}
