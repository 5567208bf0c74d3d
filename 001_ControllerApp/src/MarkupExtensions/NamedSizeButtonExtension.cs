/*
 * XAML markup extension that turns a NamedSize into a concrete font size for the current platform,
 * measured for Button unless TargetType is set.
 */
using ControllerApp.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.MarkupExtensions
{
    [ContentProperty("NamedSize")]
    public class NamedSizeButtonExtension : IMarkupExtension
    {
        public NamedSize NamedSize { get; set; }
        public Type TargetType { get; set; } = typeof(Button);
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Device.GetNamedSize(NamedSize, TargetType);
        }
    }
}
