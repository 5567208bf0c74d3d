/*
 * Entity Framework Core context over SQLite that takes its connection from an injected provider,
 * maps the access-control entities and their relationships, and enforces capacity limits when rows
 * are added. AddAsync runs the limit check first, which compares table counts with capacities from
 * the limits provider, and only then hands off to the base add. Callers that need an explicit
 * transaction call BeginTransaction or BeginTransactionAsync, then Commit or Rollback; all of
 * these share the Transaction field, and Commit and Rollback clear it afterwards. On disposal a
 * pooled provider gets its connection back once.
 */
using ControllerApp.Data;
using ControllerApp.Entities;
using ControllerApp.Exceptions;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ControllerApp.Services.SqLite
{
  public class EvvirenDbContext: DbContext, IDataContext, IEvvirenLimitsDbService
  {
    protected readonly IEvvirenLimitsProvider LimitsProvider;
    private readonly IEvvirenSqLiteProvider _sqLiteProvider;
    /// <summary>
    /// Set after the first dispose so the pooled connection is released only once, even if both
    /// Dispose and DisposeAsync run.
    /// </summary>
    private bool _isContextDisposed = false;

    /// <summary>
    /// Obtained in OnConfiguring and handed back to a pooled provider on disposal.
    /// </summary>
    private EvvirenEfCoreConnection _connection;
    /// <summary>
    /// The open explicit transaction, or null when none is open; Commit and Rollback dispose it and
    /// reset it to null.
    /// </summary>
    protected IDbContextTransaction Transaction;

    public EvvirenDbContext()
    {
    }

    public EvvirenDbContext(IEvvirenSqLiteProvider sqLiteProvider, IEvvirenLimitsProvider limitsProvider)
    {
      _sqLiteProvider = sqLiteProvider;
      LimitsProvider = limitsProvider;
    }

    public virtual DbSet<Location> Locations { get; set; }
    public virtual DbSet<Department> Departments { get; set; }
    public virtual DbSet<KeyUser> KeyUsers { get; set; }
    public virtual DbSet<KeyUserAccessRights> KeyUsersAccessRights { get; set; }
    public virtual DbSet<KeyAccessBindControlPoint> Bindings { get; set; }
    public virtual DbSet<ControlPoint> ControlPoints { get; set; }
    public virtual DbSet<TimeSchedule> TimeSchedules { get; set; }
    public virtual DbSet<KeyAccessSchedule> KeyAccessSchedules { get; set; }
    public virtual DbSet<ReportSettings> ReportSettings { get; set; }
    public virtual DbSet<Report> Reports { get; set; }
    public virtual DbSet<UserKey> UserKeys { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
      try
      {
        base.OnConfiguring(optionsBuilder);


        // A connection is fetched when EF Core configures the context. Any exception is written to
        // the console and rethrown, so creating the context still fails.
        _connection = _sqLiteProvider.GetConnection();
        optionsBuilder.UseSqlite(_connection);
      }
      catch (Exception e)
      {
        Console.WriteLine(e);
        throw;
      }
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
      base.OnModelCreating(modelBuilder);

      // Runs before the explicit mappings, over the entity types already in the model.
      FixDateTimeOffset(modelBuilder);

      modelBuilder.Entity<KeyUser>(builder =>
      {
        // Deleting a department deletes its key users. An access-rights preset that key users
        // still reference cannot be deleted, because the relationship uses Restrict.
        builder.HasOne(d => d.Department)
          .WithMany(p => p.KeyUsers)
          .HasForeignKey(d => d.DepartmentId)
          .OnDelete(DeleteBehavior.Cascade);

        builder.HasOne(d => d.KeyUserAccessRights)
          .WithMany(p => p.KeyUsers)
          .HasForeignKey(d => d.KeyUserAccessRightsId)
          .OnDelete(DeleteBehavior.Restrict);

        builder.HasMany(d => d.Keys)
          .WithOne(p => p.User)
          .HasForeignKey(d => d.KeyUserId);
      });

      modelBuilder.Entity<ControlPoint>(builder =>
      {
        builder.HasOne(d => d.Location)
          .WithMany(p => p.ControlPoints)
          .HasForeignKey(d => d.LocationId)
          .OnDelete(DeleteBehavior.Cascade);

        builder.HasMany(d => d.KeyAccessBindings)
          .WithOne(p => p.ControlPoint)
          .HasForeignKey(d => d.ControlPointId);
        
        // Self-reference: a control point can name another control point as its master controller,
        // which then lists it among ChildMasterControllers.
        builder.HasOne( d => d.MasterController)
          .WithMany(p => p.ChildMasterControllers)
          .HasForeignKey(p => p.MasterControllerId);

        // Stored as a double of milliseconds. For example, 1.5 seconds is saved as 1500 and read
        // back as TimeSpan.FromMilliseconds(1500).
        builder.Property(e => e.AntiPassBackTime)
        .HasConversion(
          span => span.TotalMilliseconds,
          d => TimeSpan.FromMilliseconds(d));
      });

      // The report's foreign key to its control point is the ControllerId property.
      modelBuilder.Entity<Report>()
        .HasOne(d => d.ControlPoint)
        .WithMany(p => p.Reports)
        .HasForeignKey(d => d.ControllerId);

      // With SetNull, deleting a referenced control point, department, location or key user keeps
      // the report settings row and clears the matching id.
      modelBuilder.Entity<ReportSettings>(builder =>
      {
        builder.HasOne(d => d.ControlPoint)
          .WithMany(p => p.ReportSettings)
          .HasForeignKey(d => d.ControlPointId)
          .OnDelete(DeleteBehavior.SetNull);

        builder.HasOne(d => d.Department)
          .WithMany(p => p.ReportSettings)
          .HasForeignKey(d => d.DepartmentId)
          .OnDelete(DeleteBehavior.SetNull);

        builder.HasOne(d => d.Location)
          .WithMany(p => p.ReportSettings)
          .HasForeignKey(d => d.LocationId)
          .OnDelete(DeleteBehavior.SetNull);

        builder.HasOne(d => d.KeyUser)
          .WithMany(p => p.ReportSettings)
          .HasForeignKey(d => d.KeyUserId)
          .OnDelete(DeleteBehavior.SetNull);
      });

      modelBuilder.Entity<KeyAccessSchedule>()
        .HasMany(d => d.Schedules)
        .WithOne(p => p.KeyAccessSchedule)
        .HasForeignKey(d => d.KeyAccessScheduleId);

      modelBuilder.Entity<KeyAccessBindControlPoint>(builder =>
      {
        builder.HasOne(d => d.KeyUserAccessRights)
          .WithMany(p => p.Bindings)
          .HasForeignKey(d => d.KeyUserAccessRightsId);

        builder.HasOne(d => d.KeyAccessSchedule)
          .WithMany(p => p.Bindings)
          .HasForeignKey(d => d.KeyAccessScheduleId);
      });
    }

    private void FixDateTimeOffset(ModelBuilder modelBuilder)
    {
      // Only the SQLite provider needs this. That provider cannot compare or order DateTimeOffset
      // columns, so they are stored as a long through DateTimeOffsetToBinaryConverter.
      if (Database.ProviderName != "Microsoft.EntityFrameworkCore.Sqlite")
        return;
      
      foreach (var entityType in modelBuilder.Model.GetEntityTypes())
      {
        // Reflection over the CLR type finds both DateTimeOffset and nullable DateTimeOffset
        // properties, and each one is then configured by name.
        var properties = entityType.ClrType.GetProperties()
          .Where(p => p.PropertyType == typeof(DateTimeOffset) || p.PropertyType == typeof(DateTimeOffset?));
        
        foreach (var property in properties)
        {
          modelBuilder
            .Entity(entityType.Name)
            .Property(property.Name)
            .HasConversion(new DateTimeOffsetToBinaryConverter());
        }
      }
    }
    
    #region IDataContext implement
    public override async ValueTask<EntityEntry<TEntity>> AddAsync<TEntity>(TEntity entity, CancellationToken cancellationToken = default)
    {
      // Checks the count before the entity is tracked. When the capacity is reached,
      // LimitException is thrown and nothing is added.
      if (await IsReachLimitAsync(entity))
        throw new LimitException("Limit exception", typeof(TEntity));
      
      return await base.AddAsync(entity, cancellationToken);
    }
    #endregion
    
    protected virtual async Task<bool> IsReachLimitAsync<T>(T item) where T: class
    {
      // Counts the rows already saved in the table; entities that are added but not yet saved are
      // not included.
      var currentCount = await Set<T>().CountAsync();

      return await IsReachLimitExecution(item, currentCount);
    }

    public virtual async Task<bool> IsReachLimitAsync<T>(bool excludeBackup = false) where T: class, new()
    {
      var currentCount = await Set<T>().CountAsync();
      
      // A new T is used only to pick the switch case. excludeBackup passes -1, so one existing row
      // is not counted. For example, 10 rows with capacity 10 gives 9 >= 10 (not reached); without
      // the flag, 10 >= 10 is reached.
      return await IsReachLimitExecution(new T(), currentCount, excludeBackup ? -1 : 0);
    }

    public virtual async Task<bool> IsReachLimitAsync<T>(IList<T> items) where T: class
    {
      // Only the first item picks the type; an empty list gives null, which matches no case and
      // returns false. For example, 8 rows plus 2 items with capacity 10 gives 10 >= 10, so the
      // limit is reported as reached.
      var insertCount = items.Count();
      var currentCount = await Set<T>().CountAsync();

      return await IsReachLimitExecution(items.FirstOrDefault(), currentCount, insertCount);
    }

    private async Task<bool> IsReachLimitExecution<T>(T item, int currentCount, int insertCount = 0)
    {
      // A null capacity means no limit for that type, and types other than these three always
      // return false. The check is >=, so with 9 rows and capacity 10 one more add passes, and at
      // 10 rows the next add is refused.
      var limits =  await LimitsProvider.GetAsync();

      switch (item)
      {
        case KeyUser _:
          if (limits.KeyUsersCapacity is not null &&
              currentCount + insertCount >= limits.KeyUsersCapacity)
            return true;

          break;
        case ControlPoint _:
          if (limits.ControllersCapacity is not null &&
              currentCount + insertCount >= limits.ControllersCapacity)
            return true;

          break;
        case KeyUserAccessRights _:
          if (limits.AccessRightsPresetCapacity is not null &&
              currentCount + insertCount >= limits.AccessRightsPresetCapacity)
            return true;

          break;
      }

      return false;
    }

    public virtual void BeginTransaction()
    {
      Transaction = Database.BeginTransaction();
    }

    public virtual async Task BeginTransactionAsync(CancellationToken token = default)
    {
      Transaction = await Database.BeginTransactionAsync(token);
    }

    public virtual void Commit()
    {
      try
      {
        SaveChanges();

        // Without an open transaction, Commit only saves changes. The finally block disposes and
        // clears the transaction even if saving or committing throws, so a new transaction can
        // begin afterwards.
        Transaction?.Commit();
      }
      finally
      {
        Transaction?.Dispose();
        Transaction = null;
      }
    }

    public virtual async Task CommitAsync(CancellationToken token = default)
    {
      try
      {
        await SaveChangesAsync(token);

        if (Transaction is not null)
          await Transaction.CommitAsync(token);
      }
      finally
      {
        if (Transaction is not null)
          await Transaction.DisposeAsync();

        Transaction = null;
      }
    }

    public virtual void Rollback()
    {
      // Does nothing when no transaction is open. Tracked changes stay in the change tracker after
      // a rollback.
      if (Transaction is null)
        return;

      Transaction.Rollback();
      Transaction.Dispose();
      Transaction = null;
    }

    public virtual async Task RollbackAsync(CancellationToken token = default)
    {
      if (Transaction is null)
        return;

      await Transaction.RollbackAsync(token);
      await Transaction.DisposeAsync();
      Transaction = null;
    }

    public override void Dispose()
    {
      // The base context is disposed first; the flag then keeps the connection from being released
      // to the pool twice.
      base.Dispose();

      if (_isContextDisposed)
        return;

      // Only a pooled provider takes the connection back; other providers are left as they are.
      if (_sqLiteProvider is IPooledSqLiteProvider<EvvirenEfCoreConnection> pooledSqLiteProvider)
        pooledSqLiteProvider.Release(_connection);

      _isContextDisposed = true;
    }

    public override async ValueTask DisposeAsync()
    {
      await base.DisposeAsync();

      if (_isContextDisposed)
        return;

      if (_connection is not null &&
          _sqLiteProvider is IPooledSqLiteProvider<EvvirenEfCoreConnection> pooledSqLiteProvider)
        pooledSqLiteProvider.Release(_connection);

      _isContextDisposed = true;
    }

    public void DetachAllEntries()
    {
      // ToList takes a snapshot of the entries, because changing their state while enumerating the
      // tracker would alter the collection being read.
      foreach (var entry in ChangeTracker.Entries().ToList())
        Entry(entry.Entity).State = EntityState.Detached;
    }
  }
}
