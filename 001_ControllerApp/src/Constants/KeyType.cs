namespace ControllerApp.Entities
{
    /// <summary>
    /// ID type of a key user.
    /// </summary>
    public enum KeyType
    {
        StandardId = 0
    }
}
