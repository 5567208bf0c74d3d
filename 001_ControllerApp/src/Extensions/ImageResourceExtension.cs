/*
 * A XAML markup extension that maps its Source string to an image value: a null Source yields
 * null, and other strings are returned unchanged for normal conversion.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Extensions
{

    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }

            // The prefix is matched case-insensitively, but Replace is case-sensitive, so a
            // differently cased prefix stays in the resource name.
            if (Source.StartsWith("resource://", StringComparison.OrdinalIgnoreCase))
            {
                // ReSharper disable once RedundantArgumentDefaultValue
                return ImageSource.FromResource(Source.Replace("resource://", ""), (Assembly)null);
            }

            return Source;
        }
    }
}
