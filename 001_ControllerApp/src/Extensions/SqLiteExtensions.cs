/*
 * Database setup helpers for the app's data context, each of which acts only when the context is
 * an EvvirenDbContext. InitDb applies pending migrations, can add a "24/7" key access schedule
 * covering every weekday, and can seed sample departments, locations, key user access rights,
 * control points and report settings. AllMigrationsApplied compares the migration ids defined in
 * the assembly with those recorded as applied. DeleteDatabase drops the database behind the
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ControllerApp.Entities;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Services.SqLite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ControllerApp.Extensions
{
    public static class SqLiteExtensions
    {
        /// <summary>
        /// Does nothing when the context is not EvvirenDbContext. Migrates, then optionally creates
        /// the default schedule and seed data.
        /// </summary>
        public static async Task InitDb(this IDataContext context, bool seed = false, int seedCount = 5,bool skipUserCreation = false)
        {
            if(!(context is EvvirenDbContext evvirenContext))
            {
                return;
            }

            // Migration runs only when some assembly migration is missing from the history, so
            // repeated startups do not re-run it.
            if (!evvirenContext.AllMigrationsApplied())
            {
                await evvirenContext.Database.MigrateAsync();
            }

            evvirenContext.DetachAllEntries();

            if (!skipUserCreation)
            {
            // The schedule is found by name, so reruns skip creating it once it exists.
            if (!await context.KeyAccessSchedules.AnyAsync(d=>d.Name== "24/7"))
            {
                var kas = new KeyAccessSchedule
                {
                    Name = "24/7",
                    Id = 1
                };

                    await context.KeyAccessSchedules.AddAsync(kas);

                    var list = new List<TimeSchedule>();

                    // DayOfWeek has seven values, so this creates one time schedule per day,
                    // Sunday through Saturday.
                    foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                    {
                        list.Add(new TimeSchedule
                        {
                            WeekDay = day,
                            KeyAccessScheduleId = kas.Id,
                            KeyAccessSchedule = kas,
                            StartTime1 = TimeSpan.Zero,
                            EndTime1 = TimeSpan.FromMinutes(1439)
                        });
                    }

                    await context.TimeSchedules.AddRangeAsync(list);

                    await context.CommitAsync();
                }

               
            }

            if (seed)
            {
                // Each table is seeded only while it is empty; with seedCount 3 this adds
                // Department_0 to Department_2, and the list capacity of 5 does not limit the
                // count.
                if (await context.Departments.CountAsync() == 0)
                {
                    var list = new List<Department>(5);
                    for (var i = 0; i < seedCount; i++)
                    {
                        list.Add(new Department { Name = $"Department_{i}" });
                    }
                    await context.Departments.AddRangeAsync(list);
                }

                if (await context.Locations.CountAsync() == 0)
                {
                    var list = new List<Location>(5);
                    for (var i = 0; i < seedCount; i++)
                    {
                        list.Add(new Location { Name = $"Location_{i}" });
                    }
                    await context.Locations.AddRangeAsync(list);
                }

                if (await context.KeyUsersAccessRights.CountAsync() == 0)
                {
                    var list = new List<KeyUserAccessRights>(5);
                    for (var i = 0; i < seedCount; i++)
                    {
                        list.Add(new KeyUserAccessRights { Name = $"KeyUserAccessRights_{i}", Description = $"KeyUserAccessRights_description_{i}" });
                    }
                    await context.KeyUsersAccessRights.AddRangeAsync(list);
                }

                // Control points are cleared on every seeded run. This commit also saves the
                // departments, locations and rights added above, so the location query below can
                // see seeded locations.
                context.ControlPoints.RemoveRange(context.ControlPoints);
                await context.CommitAsync();

                if (await context.ControlPoints.CountAsync() == 0)
                {
                    var list = new List<ControlPoint>(5);
                    for (var i = 0; i < seedCount; i++)
                    {
                        // Every control point gets the same first location id, or null when no
                        // location exists.
                        list.Add(new ControlPoint { Name = $"ControlPoint_{i}", LocationId = context.Locations.FirstOrDefault()?.Id });
                    }
                    await context.ControlPoints.AddRangeAsync(list);
                }

                if (await context.ReportSettings.CountAsync() == 0)
                {
                    var list = new List<ReportSettings>(5);
                    for (var i = 0; i < seedCount; i++)
                    {
                        list.Add(new ReportSettings() { Name = $"ReportSettings_{i}" });
                    }
                    await context.ReportSettings.AddRangeAsync(list);
                }

                // Saves the control points and report settings added after the earlier commit.
                await context.CommitAsync();
            }
        }

        public static bool AllMigrationsApplied(this DbContext context)
        {
            try
            {
            var applied = context.GetService<IHistoryRepository>().GetAppliedMigrations().Select(m => m.MigrationId);

            var total = context.GetService<IMigrationsAssembly>().Migrations.Select(m => m.Key);

            // True when every migration id in the assembly appears among the applied ids; extra
            // applied ids do not matter.
            return !total.Except(applied).Any();
        }
            catch (ArgumentNullException)
            {
                // Treating this exception as "not applied" makes InitDb run MigrateAsync instead
                // of failing.
                return false;
            }
        }

        /// <summary>
        /// Returns false for contexts that are not EvvirenDbContext; otherwise true only if a database
        /// existed and was deleted.
        /// </summary>
        public static async Task<bool> DeleteDatabase(this IDataContext context)
        {
            if (!(context is EvvirenDbContext evvirenContext))
            {
                return false;
            }

           // EnsureDeletedAsync gives true only when a database existed and was deleted, and false
           // when there was none.
           return await evvirenContext.Database.EnsureDeletedAsync();
        }
    }
}
