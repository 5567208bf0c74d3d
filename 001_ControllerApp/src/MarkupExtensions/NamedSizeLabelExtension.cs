/*
 * XAML markup extension that turns a NamedSize into a concrete font size for the current platform,
 * measured for Label unless TargetType is changed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.MarkupExtensions
{
    [ContentProperty("NamedSize")]
    public class NamedSizeLabelExtension : IMarkupExtension
    {
        public NamedSize NamedSize { get; set; }
        public Type TargetType { get; set; } = typeof(Label);
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Device.GetNamedSize(NamedSize, TargetType);
        }
    }
}
