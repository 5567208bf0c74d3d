/*
 * Declares the app's named palette colours as static readonly fields of the partial ColorsHelper
 * class, so they can be assigned only while the type is initialised.
 */
using Xamarin.Forms;

namespace ControllerApp.Helpers
{
    /// <summary>
    /// The app colour palette; the values are set by the static constructor in ColorsHelper.cs.
    /// </summary>
    public static partial class ColorsHelper
    {
        /// <summary>
        /// Being readonly, these values stay fixed once the static constructor runs, and a theme
        /// change does not alter them.
        /// </summary>
        public static readonly Color TitleColor;
        public static readonly Color MainColor;
        public static readonly Color PrimaryColor;
        public static readonly Color SecondaryColor;
        public static readonly Color HelpColor;
        public static readonly Color PlaceholderColor;
        public static readonly Color DarkTextHelpColor;
        public static readonly Color Border;
        public static readonly Color DarkBorder;
        public static readonly Color GreenButtonColor;
        public static readonly Color Online;
        public static readonly Color Offline;
        public static readonly Color White;
        public static readonly Color Red;
        public static readonly Color CloneIconColor;
    }
}
