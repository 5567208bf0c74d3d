/*
 * XAML markup extension that looks up Text as a key in the app's embedded resource strings for the
 * current UI culture; a null key yields null.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.MarkupExtensions
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "ControllerApp.Resources.AppResource";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return null;

            // A new ResourceManager is built on every call, reading the resource set from the
            // assembly that contains this class.
            var reader = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);

            string translation = reader.GetString(Text, CultureInfo.CurrentUICulture);
            return translation;
        }
    }
}
