/*
 * Adds to the EF Core context factory a method that returns the created context as IDataContext.
 */
using ControllerApp.Services.SqLite;
using Microsoft.EntityFrameworkCore;

namespace ControllerApp.Interfaces.SqLite
{
    public interface IEvvirenDbContextFactory : IDbContextFactory<EvvirenDbContext>
    {
        IDataContext CreateEvvirenDbContext();
    }
}
