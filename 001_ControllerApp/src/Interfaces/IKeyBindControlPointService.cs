/*
 * Declares reads of KeyAccessBindControlPoint records by id or by access-right id; one overload
 * takes an IDataContext, so the query can run on a context the caller already holds.
 */
using ControllerApp.Entities;
using ControllerApp.Interfaces.SqLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    public interface IKeyBindControlPointService
    {
        Task<KeyAccessBindControlPoint> GetFullByIdAsync (int id);
        
        Task<List<KeyAccessBindControlPoint>> GetFullByAccessRightId(int keyUserAccessRightId);
        
        Task<List<KeyAccessBindControlPoint>> GetFullByAccessRightId (IDataContext context, int keyUserAccessRightId);
    }
}
