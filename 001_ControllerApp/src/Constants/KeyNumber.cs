namespace ControllerApp.Constants
{
    /// <summary>
    /// Key slot of a key user.
    /// </summary>
    public enum KeyNumber
    {
        Key1 = 1,
        Key2 = 2,
        Key3 = 3
    }
}
