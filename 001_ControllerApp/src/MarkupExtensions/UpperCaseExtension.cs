/*
 * XAML markup extension that returns Text upper-cased under invariant rules, optionally placed
 * into StringFormat; format "Name: {0}" with text "ok" gives "Name: OK".
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.MarkupExtensions
{
    [ContentProperty("Text")]
    public class UpperCaseExtension : IMarkupExtension
    {
        public string Text { get; set; }
        public string StringFormat { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
		{
            // Text must be set, because a null Text throws when upper-cased.
            if (string.IsNullOrEmpty(this.StringFormat))
                return this.Text.ToUpperInvariant();
            else
                return string.Format(this.StringFormat, this.Text.ToUpperInvariant());
		}
    }
}
