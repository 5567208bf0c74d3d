/*
 * Adds Release, so a connection obtained from the pool can be handed back.
 */
namespace ControllerApp.Interfaces.SqLite
{
    public interface IPooledSqLiteProvider<T> : ISqLiteProvider<T>
    {
        void Release(T sqliteConnection);
    }
}
