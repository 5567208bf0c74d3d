// Stand-in for XamBasePacket's Android helpers (not served here): tint a view's background, an edit field's cursor and its selection handles.
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace XamBasePacket.Helpers
{
    public static class AndroidHelpers
    {
        public static void TintView(View view, Color color)
        {
            view.BackgroundTintList = ColorStateList.ValueOf(color);
        }

        public static void SetCursorDrawableColor(EditText editText, Color color)
        {
            editText.TextCursorDrawable = new ColorDrawable(color);
        }

        public static void SetHandlesColor(EditText editText, Color color)
        {
            editText.TextSelectHandle = new ColorDrawable(color);
        }
    }
}
