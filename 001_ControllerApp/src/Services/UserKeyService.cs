/*
 * Stores and removes user keys in the database through a context factory. Each public method that
 * has no context parameter opens its own context, disposes it, and commits any changes before it
 * returns. Adding a key replaces an existing key that has the same user and number. Keys of ViKey
 * type can be listed with their users loaded, or all deleted at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Exceptions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using Microsoft.EntityFrameworkCore;

namespace ControllerApp.Services
{
    public class UserKeyService : IUserKeyService
    {
        private readonly IEvvirenDbContextFactory _contextFactory;

        public UserKeyService(IEvvirenDbContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public async Task AddKey(UserKey key)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();

            // A key without a user id is rejected with ServiceException before any query runs.
            if (key.KeyUserId == 0)
                throw new ServiceException("User id required");

            // Any old key with the same KeyUserId and Number is removed, and the new key is added.
            // Both changes are saved by the single CommitAsync below.
            var oldKey = await context.UserKeys.FirstOrDefaultAsync(x => x.KeyUserId == key.KeyUserId && x.Number == key.Number);
            if (oldKey != null)
                context.UserKeys.Remove(oldKey);

            // DateIssued is always set to the current local time, replacing whatever the caller
            // put there.
            key.DateIssued = System.DateTime.Now;
            await context.UserKeys.AddAsync(key);

            await context.CommitAsync();
        }

        public async Task<bool> Delete(int key)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            // FindAsync looks the key up by primary key. An unknown id returns false and nothing
            // is committed.
            var keyEnt = await context.UserKeys.FindAsync(key);
            if (keyEnt == null)
                return false;

            keyEnt.User = null;
            context.UserKeys.Remove(keyEnt);
            await context.CommitAsync();

            return true;
        }

        public async Task<UserKey> GetById(int id)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await context.UserKeys.FindAsync(id);
        }

        /// <summary>
        /// Include loads each key's User along with it. The keys are tracked by the context the
        /// caller passes in.
        /// </summary>
        public async Task<IEnumerable<UserKey>> GetViKeys(IDataContext context)
        {
            return await context.UserKeys.Where(x => x.Type == UserKeyType.ViKey).Include(d => d.User).ToListAsync();
        }

        public async Task<IEnumerable<UserKey>> GetViKeys()
        {
            // The list is fully loaded before the context is disposed, so the caller gets keys
            // whose User is already filled in.
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await GetViKeys(context);
        }

        public async Task ClearViKeys()
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            // The keys are loaded first so that RemoveRange can mark them for deletion. If no
            // ViKey keys exist, the commit has nothing to delete.
            var keys = await context.UserKeys.Where(x => x.Type == UserKeyType.ViKey).ToListAsync();
            context.UserKeys.RemoveRange(keys);
            await context.CommitAsync();
        }
    }
}
