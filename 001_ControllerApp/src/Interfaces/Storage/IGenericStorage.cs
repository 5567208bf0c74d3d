/*
 * Declares key-based removal, clearing of all entries and a containment check for a storage.
 */
#nullable enable
using System.Threading.Tasks;

namespace ControllerApp.Interfaces.Storage
{
    public interface IGenericStorage
    {
        Task Remove(string key);
        Task Clear();
        Task<bool> Contains(string key);
    }
}
