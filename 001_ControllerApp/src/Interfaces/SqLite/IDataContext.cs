/*
 * Describes the app's database context as an interface. It exposes Entity Framework Core sets for
 * each stored entity, generic Set and Entry access, manual transaction control, and a method that
 * detaches every tracked entry. It also carries the limit checks of IEvvirenLimitsDbService and
 * both sync and async disposal, so callers can scope it with using or await using. Transactions
 * are begun, then committed or rolled back, each in sync and async forms, and the async forms take
 * optional tokens.
 */
using ControllerApp.Entities;
using ControllerApp.Interfaces.Limits;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces.SqLite
{
    public interface IDataContext : IEvvirenLimitsDbService, IDisposable, IAsyncDisposable
    {
        DbSet<Location> Locations { get; set; }
        DbSet<Department> Departments { get; set; }
        DbSet<KeyUser> KeyUsers { get; set; }
        DbSet<KeyUserAccessRights> KeyUsersAccessRights { get; set; }
        DbSet<KeyAccessBindControlPoint> Bindings { get; set; }
        DbSet<ControlPoint> ControlPoints { get; set; }
        DbSet<TimeSchedule> TimeSchedules { get; set; }
        DbSet<KeyAccessSchedule> KeyAccessSchedules { get; set; }
        DbSet<ReportSettings> ReportSettings { get; set; }
        DbSet<Report> Reports { get; set; }
        DbSet<UserKey> UserKeys { get; set; }
        DbSet<T> Set<T>() where T : class;
        Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry Entry(object entity);
        Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<TEntity> Entry<TEntity>(TEntity entity) where TEntity : class;
        Task BeginTransactionAsync(CancellationToken token = default);
        void BeginTransaction();
        void Commit ();
        Task CommitAsync(CancellationToken token = default);
        void Rollback();
        Task RollbackAsync(CancellationToken token = default);
        void DetachAllEntries();
        
    }
}
