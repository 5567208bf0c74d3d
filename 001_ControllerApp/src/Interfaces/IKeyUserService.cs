/*
 * Declares KeyUser queries: fetching by id, by remote id or by a set of access-right ids, checking
 * whether a user exists for an access right, checking card assignment from raw bytes or a string
 * representation, and listing users by an optional filter expression. Most queries come in pairs,
 * one of which accepts an IDataContext so callers can run it inside a context they already hold.
 */
using ControllerApp.Entities;
using ControllerApp.Interfaces.SqLite;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    public interface IKeyUserService
    {
        Task<KeyUser> GetFullById(int id);
        Task<bool> IsUserExist(int accessRightId);
        Task<bool> IsUserExist(IDataContext context, int accessRightId);
        Task<bool> IsCardAssigned(byte[] card);
        Task<bool> IsCardAssigned(IDataContext context, byte[] card);
        Task<bool> IsCardAssigned(string representation);
        Task<KeyUser> GetByRemoteId(int remoteId);
        Task<KeyUser> GetByRemoteId(IDataContext context, int remoteId);
        Task<KeyUser[]> GetUsersByAccessRightsIds(int[] keyUserAccessIds);
        Task<List<KeyUser>> GetListKeyUsers(Expression<Func<KeyUser, bool>> expression = null);
        Task<List<KeyUser>> GetListKeyUsers(IDataContext context, Expression<Func<KeyUser, bool>> expression = null);
    }
}
