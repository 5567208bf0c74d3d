/*
 * Reads key users from the Entity Framework data context and checks whether access rights and
 * cards are already in use. Several queries come in pairs: one overload takes an existing
 * IDataContext so a caller can run it inside its own unit of work. The other creates a fresh
 * context from the factory, disposes it on return and forwards to the first. User lookups eagerly
 * load Department and Keys so callers can still read them after the context is disposed.
 */
using ControllerApp.Entities;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ControllerApp.Services
{
    public class KeyUsersService : IKeyUserService
    {

        #region KeyUser service
        /// <summary>
        /// Source of short-lived contexts; each method without a context parameter creates one and
        /// disposes it before returning.
        /// </summary>
        private readonly IEvvirenDbContextFactory _contextFactory;

        public KeyUsersService(IEvvirenDbContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// With a null expression every key user is returned; otherwise the filter is applied to
        /// the query before the related Department and Keys are included.
        /// </summary>
        public async Task<List<KeyUser>> GetListKeyUsers(IDataContext context, Expression<Func<KeyUser, bool>> expression = null)
        {
            var users = context.KeyUsers.AsQueryable();

            if (expression != null)
                users = users.Where(expression);

            return await users.Include(d => d.Department).Include(d=>d.Keys).ToListAsync();
        }

        public async Task<List<KeyUser>> GetListKeyUsers(Expression<Func<KeyUser, bool>> expression = null)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await GetListKeyUsers(context, expression);
        }

        public async Task<KeyUser> GetFullById(int id)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            // Unlike the list queries, this also loads KeyUserAccessRights; it returns null when
            // no user has this id.
            return await context.KeyUsers.Where(d => d.Id == id).Include(d => d.Department).Include(d => d.Keys).Include(d => d.KeyUserAccessRights).FirstOrDefaultAsync();
        }

        public async Task<KeyUser> GetByRemoteId(IDataContext context, int remoteId)
        {
            // Matches on RemoteId rather than the local Id, returning the first match or null when
            // there is none.
            return await context.KeyUsers.Where(d => d.RemoteId == remoteId).Include(d => d.Department).Include(d => d.Keys).Include(d => d.KeyUserAccessRights).FirstOrDefaultAsync();
        }

        public async Task<KeyUser> GetByRemoteId(int remoteId)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await GetByRemoteId(context, remoteId);
        }

        /// <summary>
        /// Returns null, not an empty array, when the ids are null or empty, so callers must check
        /// for null; related entities are not loaded here.
        /// </summary>
        public async Task<KeyUser[]> GetUsersByAccessRightsIds(int[] keyUserAccessIds)
        {
            if(keyUserAccessIds != null && keyUserAccessIds.Any())
            {
                await using var context = _contextFactory.CreateEvvirenDbContext();
                var result = await context.KeyUsers.Where(x => keyUserAccessIds.Contains((int)x.KeyUserAccessRightsId)).ToListAsync();
                return result.ToArray();
            }

            return null;            
        }

        /// <summary>
        /// Check is Access right is used by any user
        /// </summary>
        /// <returns>True if exist or false if not</returns>
        public async Task<bool> IsUserExist(int accessRightId)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await IsUserExist(context, accessRightId);
        }
        /// <summary>
        /// Check is Access right is used by any user
        /// </summary>
        /// <returns>True if exist or false if not</returns>
        public async Task<bool> IsUserExist(IDataContext context, int accessRightId)
        {
            // Any count above zero means the access right is in use, e.g. three users holding it
            // gives true, none gives false.
            return (await context.KeyUsers.CountAsync(x => x.KeyUserAccessRightsId == accessRightId)) > 0;
        }

        /// <summary>
        /// Check is card is assigned
        /// </summary>
        /// <returns>True if exist or false if not</returns>
        public async Task<bool> IsCardAssigned(IDataContext context, byte[] card)
        {
            // Searches the UserKeys set rather than key users, looking for a stored key equal to
            // the given card bytes.
            return (await context.UserKeys.CountAsync(x => x.Key == card)) > 0;
        }

        /// <summary>
        /// Check is card is assigned
        /// </summary>
        /// <returns>True if exist or false if not</returns>
        public async Task<bool> IsCardAssigned(byte[] card)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await IsCardAssigned(context, card);
        }


        /// <summary>
        /// Check is card is assigned
        /// </summary>
        /// <returns>True if exist or false if not</returns>
        public async Task<bool> IsCardAssigned(string representation)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            // Matches on the Representation text instead of the raw key bytes, so two different
            // representations of one card are not treated as the same.
            var result = await context.UserKeys.CountAsync(x => x.Representation == representation);
            return result > 0;
        }
        #endregion
    }
}
