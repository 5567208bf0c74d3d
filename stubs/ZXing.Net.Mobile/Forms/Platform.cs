// Stand-in for ZXing.Net.Mobile.Forms' Android part (not served here): the scanner reads the code's text at the screen, so there is no camera view to set up.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
