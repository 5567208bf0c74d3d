/*
 * Adds async typed set and get by key; get takes a default value, which is default(T) when
 * omitted.
 */
#nullable enable
using System.Threading.Tasks;

namespace ControllerApp.Interfaces.Storage
{
    public interface IStorageAsyncService : IGenericStorage
    {
        Task SetAsync<T>(string key, T value);
        Task<T> GetAsync<T>(string key, T defaultValue = default);
    }
}
