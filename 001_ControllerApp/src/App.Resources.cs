/*
 * Builds the app-wide resources in code. It merges three style dictionaries, registers converters
 * and per-platform values, then adds keyed styles and implicit styles for switches, radio buttons
 * and list views. Theme-dependent setters get their values from an AppThemeBindingExtension
 * evaluated through a hand-built service provider.
 */
using ControllerApp.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Unity;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ControllerApp.Interfaces;
using ControllerApp.Controls.ImageSources;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using ControllerApp.Views;
using ControllerApp.ViewModels;

namespace ControllerApp
{
    public partial class App : PrismApplication, IApp
    {
        /// <summary>
        /// The merged dictionaries must be added before any Resources[...] read below, or those
        /// reads throw KeyNotFoundException.
        /// </summary>
        private void InitializeComponent()
        {
            // The dictionaries are created directly: Resources["key"] below finds keys only in a
            // merged dictionary's own entries, not in one loaded by path.
            var colorsResources = new Resources.Styles.ColorsResources();
            var baseStyles = new Resources.Styles.BaseStyles();
            var swipeButtonsResources = new Resources.Styles.SwipeButtonsResources();

            SetValue(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.WindowSoftInputModeAdjustProperty, Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.PanGestureRecognizerShouldRecognizeSimultaneouslyProperty, true);

            Resources.Add(colorsResources);
            Resources.Add(baseStyles);
            Resources.Add(swipeButtonsResources);

            Resources.Add("InverseBooleanConverter", new global::XamBasePacket.Converters.InverseBooleanConverter());
            Resources.Add("ByteArrayToImageSourceConverter", new Converters.ByteArrayToImageSourceConverter());
            var nullToFalseConverter = new Converters.NullToBoolConverter { WhenNull = false };
            Resources.Add("NullToFalseConverter", nullToFalseConverter);
            var nullToTrueConverter = new Converters.NullToBoolConverter { WhenNull = true };
            Resources.Add("NullToTrueConverter", nullToTrueConverter);
            Resources.Add("SafeAreaInsetsGlobal", default(Thickness));

            var isBorderLineVisible = PerPlatform(false, true);
            Resources.Add("IsBorderLineVisible", isBorderLineVisible);
            Resources.Add("SearchBarIosMargin", PerPlatform(new Thickness(0, 10, 0, 0), new Thickness(0, 10, 0, 0)));

            var swipeButtonFontSize = new OnPlatform<double>();
            var swipeButtonFontSizeAndroid = new On { Platform = new List<string> { "Android" } };
            var namedSizeExtension = new MarkupExtensions.NamedSizeButtonExtension { NamedSize = NamedSize.Micro };
            swipeButtonFontSizeAndroid.Value = ((IMarkupExtension)namedSizeExtension).ProvideValue(ValueTarget(swipeButtonFontSizeAndroid, swipeButtonFontSize, typeof(On).GetRuntimeProperty("Value")));
            swipeButtonFontSize.Platforms.Add(swipeButtonFontSizeAndroid);
            swipeButtonFontSize.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = 8d });
            Resources.Add("SwipeButtonFontSize", swipeButtonFontSize);

            var errorStyle = new Style(typeof(Label));
            errorStyle.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("ErrorText") });
            errorStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Resources["ErrorColor"] });
            errorStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            errorStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            errorStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("ErrorText", converter: nullToFalseConverter) });
            errorStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(2.5, 5) });
            Resources.Add("ErrorStyle", errorStyle);

            var loadingStyle = new Style(typeof(ActivityIndicator));
            loadingStyle.Setters.Add(new Setter { Property = ActivityIndicator.IsRunningProperty, Value = new Binding("IsBusy") });
            loadingStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("IsBusy") });
            loadingStyle.Setters.Add(ThemeSetter(ActivityIndicator.ColorProperty, loadingStyle, Resources["AccentColorLight"], Resources["AccentColorDark"]));
            loadingStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = PerPlatform(70d, -1d) });
            loadingStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = PerPlatform(70d, -1d) });
            loadingStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            loadingStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            Resources.Add("LoadingStyle", loadingStyle);

            var smallLoadingStyle = new Style(typeof(ActivityIndicator)) { BasedOn = loadingStyle };
            smallLoadingStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = PerPlatform(40d, -1d) });
            smallLoadingStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = PerPlatform(40d, -1d) });
            Resources.Add("SmallLoadingStyle", smallLoadingStyle);

            var tinyLoadingStyle = new Style(typeof(ActivityIndicator)) { BasedOn = loadingStyle };
            tinyLoadingStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 18d });
            tinyLoadingStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 18d });
            Resources.Add("TinyLoadingStyle", tinyLoadingStyle);

            var defaultButton = new Style(typeof(Button));
            defaultButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Resources["ButtonTextColor"] });
            defaultButton.Setters.Add(ThemeSetter(VisualElement.BackgroundColorProperty, defaultButton, Resources["AccentColorLight"], Resources["AccentColorDark"]));
            defaultButton.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 5 });
            defaultButton.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Button)) });
            defaultButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            Resources.Add("DefaultButton", defaultButton);

            var revertedDefaultButton = new Style(typeof(Button));
            revertedDefaultButton.Setters.Add(ThemeSetter(Button.TextColorProperty, revertedDefaultButton, Resources["AccentColorLight"], Resources["AccentColorDark"]));
            revertedDefaultButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            revertedDefaultButton.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 0 });
            revertedDefaultButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            Resources.Add("RevertedDefaultButton", revertedDefaultButton);

            var iosLine = new Style(typeof(BoxView)) { ApplyToDerivedTypes = true };
            iosLine.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 1d });
            iosLine.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
            iosLine.Setters.Add(ThemeSetter(BoxView.ColorProperty, iosLine, Resources["AccentColorLight"], Resources["AccentColorDark"]));
            iosLine.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = isBorderLineVisible });
            Resources.Add("IosLine", iosLine);

            var switchStyle = new Style(typeof(Xamarin.Forms.Switch)) { ApplyToDerivedTypes = true };
            switchStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            switchStyle.Setters.Add(new Setter { Property = ControllerApp.Effects.SwitchColorOptions.OnProperty, Value = true });
            switchStyle.Setters.Add(ThemeSetter(ControllerApp.Effects.SwitchColorOptions.TrueColorProperty, switchStyle, Resources["AccentColorLight"], Resources["AccentColorDark"]));
            switchStyle.Setters.Add(ThemeSetter(ControllerApp.Effects.SwitchColorOptions.FalseColorProperty, switchStyle, Resources["SeparatorColorLight"], Resources["SeparatorColorLight"]));
            Resources.Add(switchStyle);

            var radioButtonStyle = new Style(typeof(global::ControllerApp.Controls.RadioButton.RadioButton)) { ApplyToDerivedTypes = true };
            radioButtonStyle.Setters.Add(ThemeSetter(global::ControllerApp.Controls.RadioButton.RadioButton.TextColorProperty, radioButtonStyle, Resources["PrimaryTextColorLight"], Resources["PrimaryTextColorDark"]));
            radioButtonStyle.Setters.Add(new Setter { Property = global::ControllerApp.Controls.RadioButton.RadioButton.IconSizeProperty, Value = PerPlatform(15f, 20f) });
            radioButtonStyle.Setters.Add(ThemeSetter(global::ControllerApp.Controls.RadioButton.RadioButton.IconColorProperty, radioButtonStyle, Resources["AccentColorLight"], Resources["AccentColorDark"]));
            Resources.Add(radioButtonStyle);

            var listViewStyle = new Style(typeof(ListView));
            listViewStyle.Setters.Add(new Setter { Property = ListView.SeparatorColorProperty, Value = Helpers.ColorsHelper.DarkBorder });
            listViewStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            Resources.Add(listViewStyle);

            var helpInfoButton = new Style(typeof(ImageButton));
            helpInfoButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            helpInfoButton.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            helpInfoButton.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            helpInfoButton.Setters.Add(new Setter { Property = ImageButton.AspectProperty, Value = Aspect.AspectFit });
            helpInfoButton.Setters.Add(ThemeSetter(ImageButton.SourceProperty, helpInfoButton, "ic_help_black", "ic_help"));
            helpInfoButton.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d });
            helpInfoButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d });
            Resources.Add("HelpInfoButton", helpInfoButton);
        }

        /// <summary>
        /// Builds a dictionary filled from the XAML resource at resourcePath in this assembly.
        /// </summary>
        private static ResourceDictionary LoadStyles(string resourcePath)
        {
            var dictionary = new ResourceDictionary();
            dictionary.SetAndLoadSource(new Uri(resourcePath + ";assembly=ControllerApp", UriKind.RelativeOrAbsolute), resourcePath, typeof(App).GetTypeInfo().Assembly, null);
            return dictionary;
        }

        /// <summary>
        /// Resolves per platform at runtime. For example, PerPlatform(70d, -1d) yields 70 on
        /// Android and -1 on iOS.
        /// </summary>
        private static OnPlatform<T> PerPlatform<T>(T android, T ios)
        {
            var value = new OnPlatform<T>();
            value.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = android });
            value.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = ios });
            return value;
        }

        /// <summary>
        /// Creates a setter whose value follows the light or dark app theme.
        /// </summary>
        private Setter ThemeSetter(BindableProperty property, Style style, object light, object dark)
        {
            var setter = new Setter { Property = property };
            var themeBinding = new AppThemeBindingExtension { Light = light, Dark = dark };
            setter.Value = ((IMarkupExtension<BindingBase>)themeBinding).ProvideValue(ValueTarget(setter, style, typeof(Setter).GetRuntimeProperty("Value")));
            return setter;
        }

        /// <summary>
        /// Supplies the IProvideValueTarget that markup extensions need outside XAML parsing, with
        /// a parent chain of target, parent, then this app.
        /// </summary>
        private IServiceProvider ValueTarget(object target, object parent, object property)
        {
            var provider = new XamlServiceProvider();
            provider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new[] { target, parent, this }, property, new NameScope()));
            return provider;
        }
    }
}
