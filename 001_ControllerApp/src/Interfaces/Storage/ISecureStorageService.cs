/*
 * Adds a type-aware Contains check to the async key storage.
 */
using System.Threading.Tasks;

namespace ControllerApp.Interfaces.Storage
{
    public interface ISecureStorageService : IStorageAsyncService
    {
        Task<bool> Contains<T>(string key);
    }
}
