// Stand-in for the colour-picker Java library behind 002 (not here): ColorPickerDialog and its Builder; shown, the dialog asks the host's screen for a colour (#RRGGBB) and tells the positive button's listener, or the negative button's on cancel.
using System;
using Java.Interop;
using JavaSide.AndroidX;
using Xamarin.Essentials;

namespace JavaSide.Colorpickerview
{
    [JavaClass("com/telmelor/colorpickerview/ColorPickerDialog$Builder")]
    public sealed class ColorPickerDialogBuilder : AlertDialogBuilder
    {
        [JavaMember("(Landroid/content/Context;)V")]
        public ColorPickerDialogBuilder(object context) : base(context)
        {
            ColorPickerView = new ColorPickerView(context);
        }

        /// <summary>
        /// themeResId is ignored in this stub, unlike the library, which passes it to
        /// AlertDialog.Builder as the dialog's theme.
        /// </summary>
        [JavaMember("(Landroid/content/Context;I)V")]
        public ColorPickerDialogBuilder(object context, int themeResId) : this(context)
        {
        }

        [JavaMember("getColorPickerView.()Lcom/telmelor/colorpickerview/ColorPickerView;")]
        public ColorPickerView ColorPickerView { get; private set; }

        public string PositiveText { get; private set; }
        public object PositiveListener { get; private set; }
        public bool AlphaSlideBar { get; private set; } = true;
        /// <summary>
        /// The stub's dialog never reads this. In the library, false leaves the brightness slide
        /// bar off the dialog.
        /// </summary>
        public bool BrightnessSlideBar { get; private set; } = true;

        [JavaMember("setColorPickerView.(Lcom/telmelor/colorpickerview/ColorPickerView;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;")]
        public ColorPickerDialogBuilder SetColorPickerView(ColorPickerView colorPickerView)
        {
            ColorPickerView = colorPickerView;
            return this;
        }

        [JavaMember("setPreferenceName.(Ljava/lang/String;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;")]
        public ColorPickerDialogBuilder SetPreferenceName(string preferenceName)
        {
            ColorPickerView?.SetPreferenceName(preferenceName);
            return this;
        }

        [JavaMember("setPositiveButton.(Ljava/lang/CharSequence;Lcom/telmelor/colorpickerview/listeners/ColorPickerViewListener;)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;")]
        public ColorPickerDialogBuilder SetPositiveButton(string text, object colorListener)
        {
            PositiveText = text;
            PositiveListener = colorListener;
            return this;
        }

        [JavaMember("attachAlphaSlideBar.(Z)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;")]
        public ColorPickerDialogBuilder AttachAlphaSlideBar(bool value)
        {
            AlphaSlideBar = value;
            return this;
        }

        [JavaMember("attachBrightnessSlideBar.(Z)Lcom/telmelor/colorpickerview/ColorPickerDialog$Builder;")]
        public ColorPickerDialogBuilder AttachBrightnessSlideBar(bool value)
        {
            BrightnessSlideBar = value;
            return this;
        }

        public override AlertDialog Create() => new ColorPickerDialog(this);
    }

    [JavaClass("com/telmelor/colorpickerview/ColorPickerDialog")]
    public sealed class ColorPickerDialog : AlertDialog
    {
        private readonly ColorPickerView _view;
        private readonly string _positiveText;
        private readonly object _positiveListener;
        private readonly bool _alpha;

        internal ColorPickerDialog(ColorPickerDialogBuilder builder) : base(builder)
        {
            _view = builder.ColorPickerView;
            _positiveText = builder.PositiveText;
            _positiveListener = builder.PositiveListener;
            _alpha = builder.AlphaSlideBar;
        }

        // On the phone's screen: the question stays until answered with a colour (#RRGGBB, or #AARRGGBB with the alpha slide bar),
        // or with the negative button's text, "cancel" or nothing, which cancels. Listeners hear the answer on the thread that showed the dialog.
        public override async void Show()
        {
            IsShowing = true;
            while (IsShowing)
            {
                var format = _alpha ? "#AARRGGBB" : "#RRGGBB";
                var answer = (await HostScreen.Ask($"colour picker: {Title} (now {Hex(_view.Color)}) -- answer: {format} for {_positiveText ?? "OK"}, or {NegativeText ?? "cancel"}"))?.Trim();
                if (string.IsNullOrEmpty(answer) || Is(answer, "cancel") || Is(answer, NegativeText))
                {
                    ClickNegative();
                }
                else if (TryParse(answer, out var color))
                {
                    IsShowing = false;
                    _view.Select(color);
                    ColorPickerView.Notify(_positiveListener, color, true);
                }
                else
                {
                    HostScreen.Show($"[colour picker] '{answer}' is not a colour ({format})");
                }
            }
        }

        private bool TryParse(string text, out int color)
        {
            color = 0;
            if (text.Length != 7 && !(_alpha && text.Length == 9)) return false;
            try
            {
                color = Android.Graphics.Color.ParseColor(text);
                return true;
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                return false;
            }
        }

        private string Hex(int color) => "#" + (_alpha ? ((uint)color).ToString("X8") : (color & 0xFFFFFF).ToString("X6"));

        private static bool Is(string answer, string choice) => choice != null && string.Equals(answer, choice.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
