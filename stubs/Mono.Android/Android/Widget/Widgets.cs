// Stand-in for Mono.Android (not served here): Android.Widget views that keep their text, colours, gravity, checked state, dividers and image settings.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = string.Empty;
        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public ColorStateList TextColors { get; private set; } = ColorStateList.ValueOf(unchecked((int)0xDE000000));
        public ColorStateList HintTextColors { get; private set; } = ColorStateList.ValueOf(0x61000000);
        public Typeface Typeface { get; set; }
        public ComplexUnitType TextSizeUnit { get; private set; } = ComplexUnitType.Sp;
        public float TextSize { get; private set; } = 14f;
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public bool IsSingleLine { get; private set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public Drawable TextCursorDrawable { get; set; }
        public Drawable TextSelectHandle { get; set; }

        public void SetTextColor(Color color) => TextColors = ColorStateList.ValueOf(color);
        public void SetTextColor(ColorStateList colors) => TextColors = colors ?? throw new ArgumentNullException(nameof(colors));
        public void SetHintTextColor(Color color) => HintTextColors = ColorStateList.ValueOf(color);
        public void SetHintTextColor(ColorStateList colors) => HintTextColors = colors;

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSizeUnit = unit;
            TextSize = size;
        }

        /// <summary>
        /// Only the flag is stored, so MaxLines keeps its value. On Android, setSingleLine(true)
        /// also limits the view to one line, so getMaxLines returns 1.
        /// </summary>
        public void SetSingleLine(bool singleLine) => IsSingleLine = singleLine;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        private bool _checked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        // Raises CheckedChange only when the state really changes, as Android does.
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public ColorStateList ButtonTintList { get; set; }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        private ScaleType _scaleType = ScaleType.FitCenter;

        public ImageView(Context context) : base(context)
        {
        }

        // The colour the image is tinted with; null when no filter is set.
        public Color? ColorFilter { get; private set; }

        public void SetColorFilter(Color color) => ColorFilter = color;
        public void ClearColorFilter() => ColorFilter = null;

        public ScaleType GetScaleType() => _scaleType;
        public void SetScaleType(ScaleType scaleType) => _scaleType = scaleType ?? throw new ArgumentNullException(nameof(scaleType));

        public sealed class ScaleType : Java.Lang.Object
        {
            private readonly string _name;
            private ScaleType(string name) { _name = name; }

            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");
            public static ScaleType FitXy { get; } = new ScaleType("FIT_XY");

            public override string ToString() => _name;
        }
    }

    public class FrameLayout : ViewGroup
    {
        protected FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        protected RelativeLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context)
        {
            Divider = new ColorDrawable(new Color(0x1F000000));
            DividerHeight = 1;
        }

        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
    }

    // The search field with its magnifier icon (found by the framework id "android:id/search_mag_icon").
    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
            AddView(new ImageView(context) { Id = Resources.FrameworkIds["android:id/search_mag_icon"] });
        }

        public string Query { get; private set; } = string.Empty;

        /// <summary>
        /// The submit flag is ignored here. On Android, submit set to true also submits the query
        /// to the query-text listener.
        /// </summary>
        public void SetQuery(string query, bool submit) => Query = query ?? string.Empty;
    }
}
