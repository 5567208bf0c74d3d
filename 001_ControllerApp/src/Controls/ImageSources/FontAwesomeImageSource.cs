using Xamarin.Forms;

namespace ControllerApp.Controls.ImageSources
{
    /// <summary>
    /// Font image source drawn with the FontAwesome font; callers set only Glyph and Color.
    /// </summary>
    public class FontAwesomeImageSource : FontImageSource
    {
        public FontAwesomeImageSource()
        {
            FontFamily = "FontAwesome";
        }
    }
}
