// Stand-in for Mono.Android (not served here): Android.Views: views that keep what is set on them (padding, background, bounds, clip) and view groups holding children.
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    [System.Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 0x01,
        Top = 0x30,
        Start = 0x800003,
        End = 0x800005
    }

    public enum TextAlignment
    {
        Inherit = 0,
        TextStart = 2,
        TextEnd = 3,
        Center = 4
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    /// <summary>
    /// Unlike Android, a new view here starts with Id 0 rather than View.NO_ID (-1), and
    /// FindViewById treats 0 as no id, so looking up 0 always gives null.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        // A bound view class's wrapper of its Java object.
        protected View(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public Drawable Background { get; set; }
        public ColorStateList BackgroundTintList { get; set; }
        public bool NestedScrollingEnabled { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewStates Visibility { get; set; } = ViewStates.Visible;
        public Rect ClipBounds { get; set; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        // Places the view in its parent (pixels) and lets it lay out its content.
        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public virtual View FindViewById(int id) => Id == id && id != 0 ? this : null;
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void AddView(View child)
        {
            // A child that already has a parent is moved here. Android instead throws
            // IllegalStateException and requires RemoveView on the old parent first.
            child.Parent?.RemoveView(child);
            _children.Add(child);
            child.Parent = this;
        }

        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view)) view.Parent = null;
        }

        public override View FindViewById(int id)
        {
            var self = base.FindViewById(id);
            if (self != null) return self;
            foreach (var child in _children)
            {
                var found = child.FindViewById(id);
                if (found != null) return found;
            }
            return null;
        }
    }
}

namespace Android.Views
{
    public sealed class MotionEvent : Java.Lang.Object
    {
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            private readonly string _name;
            private TruncateAt(string name) { _name = name; }

            public static TruncateAt Start { get; } = new TruncateAt("START");
            public static TruncateAt Middle { get; } = new TruncateAt("MIDDLE");
            public static TruncateAt End { get; } = new TruncateAt("END");

            public override string ToString() => _name;
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }
}
