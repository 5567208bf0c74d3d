/*
 * Declares a page that adds nothing of its own to TypePage.
 */
namespace ControllerApp.Views.KeyUsers
{
    public class KeyTypePage : TypePage
    {
        public KeyTypePage()
        {
        }
    }
}
