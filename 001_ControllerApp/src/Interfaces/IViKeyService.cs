/*
 * Declares ViKey handling: preparing bytes for a key id, and deleting keys given as an entity, a
 * view model or a collection.
 */
using ControllerApp.Entities;
using ControllerApp.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    public interface IViKeyService
    {
        Task<byte[]> PrepareViKey (int keyId);
        Task<bool> DeleteViKey(UserKey modelKey);
        Task<bool> DeleteViKey(KeyVm modelKey);
        Task DeleteKeys(ICollection<UserKey> keys);
    }
}
