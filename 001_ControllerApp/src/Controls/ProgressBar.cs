/*
 * Draws a horizontal progress bar as a three-column grid. A colored BoxView sits in the first
 * column, a text label spans the first two columns, and an icon with a right-hand label sits in
 * the auto-sized third column. Percentage sets how the first two star columns split the space, so
 * the bar's width follows the value while the left text runs across the whole track. SetUpViews
 * builds and binds the children once, and SetUpWidth replaces the column definitions at
 * construction and on each Percentage change.
 */
using System;
using ControllerApp.Helpers;
using FFImageLoading.Forms;
using Xamarin.Forms;
using ControllerApp.Resources;

namespace ControllerApp.Controls
{
    public class ProgressBar : Grid
    {
        #region BindableProperties
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(ProgressBar), null);
        public static readonly BindableProperty RightTextProperty = BindableProperty.Create("RightText", typeof(string), typeof(ProgressBar), null);
        public static readonly BindableProperty IconProperty = BindableProperty.Create("Icon", typeof(ImageSource), typeof(ProgressBar), null);
        public static readonly BindableProperty BarColorProperty = BindableProperty.Create("BarColor", typeof(Color), typeof(ProgressBar), new Color());
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create("BarTextColor", typeof(Color), typeof(ProgressBar), new Color());
        public static readonly BindableProperty PercentageProperty = BindableProperty.Create("Percentage", typeof(int), typeof(ProgressBar), 0, propertyChanged: OnPercentagePropertyChanged);
        #endregion

        /// <summary>
        /// Rebuilds the column widths when Percentage changes. If the new value is not an int, the
        /// layout is left as it was.
        /// </summary>
        private static void OnPercentagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var progress = bindable as ProgressBar;
            if (progress != null && newValue is int)
            {
                var value = (int)newValue;
                progress.SetUpWidth(value);
            }
        }
        #region Properties
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string RightText
        {
            get { return (string)GetValue(RightTextProperty); }
            set { SetValue(RightTextProperty, value); }
        }

        public Color BarColor
        {
            get { return (Color)GetValue(BarColorProperty); }
            set { SetValue(BarColorProperty, value); }
        }

        public Color BarTextColor
        {
            get { return (Color)GetValue(BarTextColorProperty); }
            set { SetValue(BarTextColorProperty, value); }
        }

        public int Percentage
        {
            get { return (int)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }
        #endregion

        public ProgressBar()
        {
            SetUpViews();
            // The change callback does not fire for the default value 0, so without this call the
            // grid would have no column definitions until Percentage changed. SetUpWidth is
            // virtual, so an override runs here before any derived constructor body.
            SetUpWidth(Percentage);
        }

        protected void SetUpViews()
        {
            ColumnSpacing = 0;

            //Bar
            var bar = new BoxView { HeightRequest = 24 };
            // The bar is drawn at 30% opacity on Android only; other platforms keep the default
            // opacity.
            if (Device.RuntimePlatform == Device.Android)
            {
                bar.Opacity = 0.3;
            }
            // Each binding uses Source = this, so the child follows this control's own properties
            // rather than its inherited BindingContext.
            bar.SetBinding(BoxView.ColorProperty, new Binding
            {
                Source = this,
                Path = BarColorProperty.PropertyName
            });

            //Right icon
            var rightIcon = new CachedImage
            {
                WidthRequest = 15,
                Source = ImageNameHelper.AddIconWhite
            };
            var rightText = new Label
            {
                TextColor = Color.Black,
                FontSize = 13,
                VerticalTextAlignment = TextAlignment.Center,
            };
            rightText.SetBinding(Label.TextProperty, new Binding
            {
                Source = this,
                Path = RightTextProperty.PropertyName
            });

            // The Black set above is only the starting color; this binding replaces it with
            // BarTextColor, the color the left label also uses.
            rightText.SetBinding(Label.TextColorProperty, new Binding
            {
                Source = this,
                Path = BarTextColorProperty.PropertyName
            });

            var rightStack = new StackLayout {
                Orientation = StackOrientation.Horizontal,               
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(7,0,7,0),
                Children =
                {
                    rightIcon,
                    rightText
                }
            };

            //Text
            var text = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(8, 0, 8, 0),
                FontSize = 13
            };

            text.SetBinding(Label.TextColorProperty, new Binding
            {
                Source = this,
                Path = BarTextColorProperty.PropertyName
            });

            text.SetBinding(Label.TextProperty, new Binding
            {
                Source = this,
                Path = TextProperty.PropertyName
            });

            // The bar sits only in column 0, so its width is the percentage share. The text spans
            // columns 0 and 1 so it can run past the filled part, and the right stack takes column
            // 2.
            SetColumn(bar, 0);
            SetColumn(text, 0);
            SetColumnSpan(text, 2);
            SetColumn(rightStack, 2);

            Children.Add(bar);
            Children.Add(text);
            Children.Add(rightStack);
        }

        protected virtual void SetUpWidth(int val)
        {
            // Any exception while building or assigning the columns is swallowed, and the previous
            // ColumnDefinitions stay in effect.
            try
            {
                // For example, 40 gives a 0.4-star first column and a 0.6-star second one, so the
                // bar fills 40% of the width left after column 2. A value of 0 uses an absolute
                // width of 0, whose Value is also 0, so the second column becomes 1 star.
                var leftWidth = val == 0 ? new GridLength(0) : new GridLength(val / 100.0, GridUnitType.Star);

                // When the first column is within 0.01 of one star, as at 100, the second column
                // gets width 0 instead of a tiny star share.
                var rightWidth = Math.Abs(1 - leftWidth.Value) < 0.01 ? new GridLength(0) : new GridLength(1 - leftWidth.Value, GridUnitType.Star);

                // Column 2 stays Auto so the icon and right text keep their natural width whatever
                // the percentage.
                var col = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = leftWidth},
                    new ColumnDefinition {Width = rightWidth},
                    new ColumnDefinition {Width = GridLength.Auto}
                };
                // The constructor sets the initial definitions, so the columns match Percentage
                // from the start.
                ColumnDefinitions = col;
            }
            catch (Exception)
            {
            }
        }
    }
}
