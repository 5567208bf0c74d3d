namespace ControllerApp.Droid
{
    /// <summary>
    /// The app's resource ids, as aapt assigns them to the files under Resources/: drawables first, then layouts,
    /// each in name order. Written by hand: aapt cannot compile the manifest and layouts here without the Android
    /// framework (android.jar), which this machine does not have.
    /// </summary>
    public partial class Resource
    {
        public static class Drawable
        {
            public const int colorpickerview_wheel = 0x7f020000;
            public const int palette = 0x7f020001;
        }

        public static class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }
    }
}
