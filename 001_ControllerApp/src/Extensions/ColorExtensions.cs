namespace ControllerApp.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The same colour as a System.Drawing.Color, for the dialogs' toast configs.
        /// </summary>
        public static System.Drawing.Color ToSdColor(this Xamarin.Forms.Color color) => color;
    }
}
