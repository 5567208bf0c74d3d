// Stand-in for Xamarin.Forms.Platform.Android (not served here): conversions between Forms and Android colours and font styles.
using Android.Graphics;
using AColor = Android.Graphics.Color;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));

        public static Color ToColor(this AColor color) => Color.FromRgba(color.R, color.G, color.B, color.A);
    }

    public static class FontExtensions
    {
        public static TypefaceStyle ToTypefaceStyle(this FontAttributes attrs)
        {
            var style = TypefaceStyle.Normal;
            if ((attrs & FontAttributes.Bold) != 0) style |= TypefaceStyle.Bold;
            if ((attrs & FontAttributes.Italic) != 0) style |= TypefaceStyle.Italic;
            return style;
        }
    }
}
