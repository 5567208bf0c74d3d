/*
 * Declares UserKey storage: adding, deleting by int id with a bool result, fetching by id, and
 * listing or clearing the ViKeys, with listing optionally done through an IDataContext.
 */
using ControllerApp.Entities;
using ControllerApp.Interfaces.SqLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    public interface IUserKeyService
    {
        Task AddKey (UserKey key);
        Task<bool> Delete(int key);
        Task<UserKey> GetById(int id);
        Task<IEnumerable<UserKey>> GetViKeys ();
        Task<IEnumerable<UserKey>> GetViKeys (IDataContext context);
        Task ClearViKeys ();
    }
}
