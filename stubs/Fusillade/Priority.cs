// Stand-in for Fusillade (not served here): the request priority the app passes when it asks for an API client.
namespace Fusillade
{
    public enum Priority
    {
        UserInitiated,
    }
}
