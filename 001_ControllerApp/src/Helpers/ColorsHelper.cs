/*
 * Holds the app's shared color palette: a static constructor assigns each color value once, from
 * hex strings or built-in Xamarin.Forms colors.
 */
using Xamarin.Forms;

namespace ControllerApp.Helpers
{
    public static partial class ColorsHelper
    {
        /// <summary>
        /// Runs once, before the first access to any member of the class, so these values are in
        /// place whenever one is read.
        /// </summary>
        static ColorsHelper()
        {
            TitleColor = Color.FromHex("#e8ebf0");
            MainColor = Color.FromHex("#39324c");
            PrimaryColor = Color.FromHex("#201c29");
            SecondaryColor = Color.FromHex("#f9db65");
            HelpColor = Color.FromHex("#747577");
            PlaceholderColor = Color.FromHex("#535354");
            DarkTextHelpColor = Color.FromHex("#5b7eae");
            Border = Color.FromHex("#b5afcd");
            DarkBorder = Color.FromHex("#312E42");
            GreenButtonColor = Color.FromHex("#02968A");
            Online = Color.FromHex("#80ffaa");
            Offline = Color.FromHex("#c4c4c4");

            White = Color.White;
            Red = Color.Red;
            CloneIconColor = Color.FromHex("#7d65fd");
        }
    }
}
