/*
 * Adds backup tables to the shared model. EvvirenDbContext supplies the connection setup, limit
 * checks and base mappings. This context keys BackupStorage rows by Key and BackupPhoto rows by
 * KeyUserId, so each key user has at most one photo row.
 */
using ControllerApp.Entities.Backup;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using Microsoft.EntityFrameworkCore;

namespace ControllerApp.Services.SqLite
{
  public class BackupDbContext: EvvirenDbContext
  {
    public virtual DbSet<BackupStorage> BackupStorage { get; set; }
    public virtual DbSet<BackupPhoto> BackupPhotos { get; set; }

    public BackupDbContext(IEvvirenSqLiteProvider sqLiteProvider, IEvvirenLimitsProvider limitsProvider) : base(sqLiteProvider, limitsProvider)
    {
    }
    
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
      base.OnModelCreating(modelBuilder);

      modelBuilder.Entity<BackupStorage>(builder => { builder.HasKey(d => d.Key); });

      modelBuilder.Entity<BackupPhoto>(builder => { builder.HasKey(d => d.KeyUserId); });
    }
  }
}
