/*
 * Synchronous counterpart: typed set and get by key, with get taking an optional default.
 */
namespace ControllerApp.Interfaces.Storage
{
    public interface IStorageService : IGenericStorage
    {
        void Set<T>(string key, T value);
        T Get<T>(string key, T defaultValue = default);
    }
}
