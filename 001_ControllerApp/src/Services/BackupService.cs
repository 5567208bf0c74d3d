/*
 * Copies the live SQLite database file to a backup file and back, carrying app settings,
 * encryption keys and key-user photos inside the copy. Backup first copies the live file to the
 * target path, then opens the copy through a BackupDbContext, migrates it, writes settings and
 * photos into extra tables and checks it against limits. Restore opens the supplied file, migrates
 * and limit-checks it, applies its settings, photos and keys to the running app, drops the extra
 * tables, and only then copies the file over the live database. Each public method takes a
 * connection from the SQLite provider and hands it back to the pool in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using ControllerApp.Data;
using ControllerApp.Entities.Backup;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Extensions;
using ControllerApp.Constants;
using ControllerApp.Services.SqLite;

namespace ControllerApp.Services
{
	public class BackupService : IBackupService
	{
		private readonly IEvvirenLimitsProvider _limitsProvider;
        private readonly IEvvirenSqLiteProvider _sqLiteProvider;
        private readonly IEvvirenDbContextFactory _contextFactory;
		private readonly IAppSettingsService _appSettingsService;
		private readonly IEncryptionService _encryptionService;

        public BackupService(IEvvirenLimitsProvider limitsProvider, IEvvirenSqLiteProvider sqLiteProvider, IEvvirenDbContextFactory contextFactory, IAppSettingsService appSettingsService, IEncryptionService encryptionService)
        {
			_limitsProvider = limitsProvider;
            _sqLiteProvider = sqLiteProvider;
            _contextFactory = contextFactory;
            _appSettingsService = appSettingsService;
            _encryptionService = encryptionService;
        }

        /// <summary>
        /// Writes a backup to databasePath and returns silently when the live database file is
        /// absent. The live data is copied first, and the settings tables are added to the copy
        /// afterwards, so the live database never holds them.
        /// </summary>
        public async Task BackupDb(string databasePath)
		{
            EvvirenEfCoreConnection dbConnection = null;

            try
            {
                dbConnection = _sqLiteProvider.GetConnection();

                // DataSource is the file path of the live connection; with no file there, no
                // backup file is created.
                if (!System.IO.File.Exists(dbConnection.DataSource))
                {
                    return;
                }

                // An existing file at the target is removed before BackupSqlProvider opens that
                // path.
                if (System.IO.File.Exists(databasePath))
                {
                    System.IO.File.Delete(databasePath);
                }

                await using (var backupProvider = new BackupSqlProvider(databasePath))
                {
                    // The copy must come before the context is created, so SaveSettings and
                    // VerifyDatabase work on the copied data rather than an empty file.
                    await ExecuteBackup(dbConnection, backupProvider.GetConnection());

                    await using (var context = new BackupDbContext(backupProvider, _limitsProvider))
                    {
                        await SaveSettings(context);
                        // If the copied data exceeds a limit, this throws a ServiceException after
                        // the backup file, settings included, has already been written at
                        // databasePath.
                        await VerifyDatabase(backupProvider);
                    }
                }
            }
            finally
            {
                // Runs on the early return as well; dbConnection is null only when GetConnection
                // itself threw.
                ReleasePooledConnection(dbConnection);
            }
        }

        /// <summary>
        /// A missing backup file throws ServiceException with DatabaseBackupError. Any other
        /// exception is wrapped in the same message with the original as inner exception, while
        /// ServiceExceptions, such as the limit error from CheckLimits, pass through unchanged.
        /// </summary>
        public async Task RestoreDb(string databasePath)
        {
            EvvirenEfCoreConnection dbConnection = null;

            try
            {
                dbConnection = _sqLiteProvider.GetConnection();

                if (!System.IO.File.Exists(dbConnection.DataSource))
                {
                    return;
                }

                if (!System.IO.File.Exists(databasePath))
                {
                    throw new Exceptions.ServiceException(ControllerSubModule.Resources.ErrorResource.DatabaseBackupError);
                }

                await RestoreDbInternal(dbConnection, databasePath);
            }
            catch (System.Exception ex) when (ex is not Exceptions.ServiceException)
            {
                throw new Exceptions.ServiceException(ControllerSubModule.Resources.ErrorResource.DatabaseBackupError, ex);
            }
            finally
            {
                ReleasePooledConnection(dbConnection);
            }
        }

        /// <summary>
        /// Same as the path overload, but for backup content held in memory: the bytes are written
        /// to tempDb.db3 in the system temp folder, restored from there, and that file is deleted
        /// after a successful restore.
        /// </summary>
        public async Task RestoreDb(byte[] data)
        {
            EvvirenEfCoreConnection dbConnection = null;

            try
            {
                dbConnection = _sqLiteProvider.GetConnection();

                if (!System.IO.File.Exists(dbConnection.DataSource))
                {
                    return;
                }

                string path = System.IO.Path.GetTempPath();
                string finalPath = System.IO.Path.Combine(path, "tempDb.db3");

                // WriteAllBytesAsync overwrites any file of that name left by an earlier call.
                await System.IO.File.WriteAllBytesAsync(finalPath, data);

                await RestoreDbInternal(dbConnection, finalPath);

                if (System.IO.File.Exists(finalPath))
                {
                    System.IO.File.Delete(finalPath);
                }
            }
            catch (System.Exception ex) when (ex is not Exceptions.ServiceException)
            {
                throw new Exceptions.ServiceException(ControllerSubModule.Resources.ErrorResource.DatabaseBackupError, ex);
            }
            finally
            {
                ReleasePooledConnection(dbConnection);
            }
        }

        /// <summary>
        /// The backup file is migrated and limit-checked first, then its settings are applied and
        /// its extra tables dropped, and only after that is the live file replaced. A limit failure
        /// therefore throws before the live database is touched.
        /// </summary>
        private async Task RestoreDbInternal(Microsoft.Data.Sqlite.SqliteConnection dbConnection, string newDatabasePath)
        {
            await using (var backupProvider = new BackupSqlProvider(newDatabasePath))
            {
                // VerifyDatabase returns an open context; the await using below takes ownership
                // and disposes it.
                var context = await VerifyDatabase(backupProvider);

                await using (context)
                {
                    await RestoreSettings(context);

                    await dbConnection.CloseAsync();

                    // ExecuteBackup closes both connections and copies the backup file over the
                    // live database file, overwriting it.
                    await ExecuteBackup(backupProvider.GetConnection(), dbConnection);
                }
            }
        }

        /// <summary>
        /// Migrates the copy if needed, then stores each setting as one text row: null strings
        /// become empty, numbers and booleans use ToString, OnlineEventsSettings is JSON.
        /// RestoreSettings matches on the same key strings, so a key renamed here must be renamed
        /// there too.
        /// </summary>
        private async Task SaveSettings(BackupDbContext context)
		{
            if (!context.AllMigrationsApplied())
            {
                await context.Database.MigrateAsync();
            }

			await context.BackupStorage.AddAsync(new BackupStorage { Key = "WebApiUrl", Value = _appSettingsService.WebApiUrl ?? string.Empty });
			await context.BackupStorage.AddAsync(new BackupStorage { Key = "CloudIp", Value = _appSettingsService.CloudIp ?? string.Empty });
			await context.BackupStorage.AddAsync(new BackupStorage { Key = "CloudPort", Value = _appSettingsService.CloudPort.ToString() });
			await context.BackupStorage.AddAsync(new BackupStorage { Key = "ControllerAccessKey", Value = _appSettingsService.ControllerAccessKey.ToString() });
            await context.BackupStorage.AddAsync(new BackupStorage { Key = "IsCloud", Value = _appSettingsService.IsCloud.ToString() });
            await context.BackupStorage.AddAsync(new BackupStorage { Key = "CloudId", Value = _appSettingsService.CloudId.ToString() });
            await context.BackupStorage.AddAsync(new BackupStorage { Key = "DateFormat", Value = _appSettingsService.DateFormat ?? string.Empty });
            await context.BackupStorage.AddAsync(new BackupStorage { Key = "TimeFormat", Value = _appSettingsService.TimeFormat ?? string.Empty });
			await context.BackupStorage.AddAsync(new BackupStorage { Key = "CardProtection", Value = _appSettingsService.CardProtection.ToString() });
			await context.BackupStorage.AddAsync(new BackupStorage { Key = "GetCloudEmail", Value = await _appSettingsService.GetCloudEmail() ?? string.Empty });
			await context.BackupStorage.AddAsync(new BackupStorage { Key = "GetCloudPassword", Value = await _appSettingsService.GetCloudPassword() ?? string.Empty });
			await context.BackupStorage.AddAsync(new BackupStorage { Key = "OnlineEventsSettings", Value = Newtonsoft.Json.JsonConvert.SerializeObject(_appSettingsService.OnlineEventsSettings) });

            (byte[] key1, byte[] key2, byte[] viKey1, byte[] viKey2) = await _encryptionService.GetAllEncryptionKeys();

            // Keys are stored as Base64; for example a 32-byte key becomes a 44-character string
            // (11 groups of 3 bytes, 4 characters each).
            await context.BackupStorage.AddAsync(new BackupStorage { Key = "MainKey1", Value = System.Convert.ToBase64String(key1) });
			await context.BackupStorage.AddAsync(new BackupStorage { Key = "MainKey2", Value = System.Convert.ToBase64String(key2) });
			await context.BackupStorage.AddAsync(new BackupStorage { Key = "ViKey1", Value = System.Convert.ToBase64String(viKey1) });
			await context.BackupStorage.AddAsync(new BackupStorage { Key = "ViKey2", Value = System.Convert.ToBase64String(viKey2) });

            // At this point the copy holds the live data, so these are the current users; only id
            // and photo path are read.
            var users = await context.KeyUsers.Select(d => new { id = d.Id, path = d.Photo }).ToListAsync();

            if (users != null && users.Any())
            {
                List<BackupPhoto> photos = new List<BackupPhoto>();

                // Users whose path is null or whose file does not exist are skipped. Only the file
                // name is kept; RestoreSettings rebuilds the folder part.
                foreach (var user in users.Where(user => System.IO.File.Exists(user.path)))
                {
                    photos.Add(new BackupPhoto
                    {
                        KeyUserId = user.id,
                        Photo = await System.IO.File.ReadAllBytesAsync(user.path),
                        Filename = System.IO.Path.GetFileName(user.path)
                    });
                }

                await context.BackupPhotos.AddRangeAsync(photos);
            }

            // All added rows are written in this one call at the end.
            await context.CommitAsync();
		}

		/// <summary>
		/// Applies each stored row to the running settings by key; unknown keys are ignored.
		/// Numeric or boolean values that fail to parse leave the current setting unchanged, while
		/// string settings are assigned as stored, empty strings included. An empty storage table
		/// skips everything: photos, keys and the table drop.
		/// </summary>
		private async Task RestoreSettings(BackupDbContext context)
		{
			var storage = await context.BackupStorage.ToListAsync();

			if (storage != null && storage.Any())
			{
                // A key whose row is missing stays null and is passed to SetEncryptionKeys as
                // null.
                byte[] key1 = null;
                byte[] key2 = null;
                byte[] viKey1 = null;
                byte[] viKey2 = null;

                foreach (var setting in storage)
				{
					switch (setting.Key)
                    {
						case "WebApiUrl": _appSettingsService.WebApiUrl = setting.Value; break;
						case "CloudIp": _appSettingsService.CloudIp = setting.Value; break;
						case "CloudPort": if (int.TryParse(setting.Value, out var port)) _appSettingsService.CloudPort = port; break;
						case "ControllerAccessKey": if (uint.TryParse(setting.Value, out var key)) _appSettingsService.ControllerAccessKey = key; break;
                        case "IsCloud": if (bool.TryParse(setting.Value, out var isCloud)) _appSettingsService.IsCloud = isCloud; break;
                        case "CloudId": if (int.TryParse(setting.Value, out var id)) _appSettingsService.CloudId = id; break;
                        case "DateFormat": _appSettingsService.DateFormat = setting.Value; break;
                        case "TimeFormat": _appSettingsService.TimeFormat = setting.Value; break;
                        case "CardProtection": if (bool.TryParse(setting.Value, out var cardProtection)) _appSettingsService.CardProtection = cardProtection; break;
                        case "GetCloudEmail": await _appSettingsService.SetCloudEmail(setting.Value); break;
                        case "GetCloudPassword": await _appSettingsService.SetCloudPassword(setting.Value); break;
                        // JSON text "null" deserializes to null, in which case the current
                        // settings object is kept.
                        case "OnlineEventsSettings": _appSettingsService.OnlineEventsSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.OnlineEventsSettings>(setting.Value) ?? _appSettingsService.OnlineEventsSettings; break;
                        // Invalid Base64 throws FormatException, which the public RestoreDb
                        // methods wrap in a ServiceException.
                        case "MainKey1": key1 = System.Convert.FromBase64String(setting.Value); break;
                        case "MainKey2": key2 = System.Convert.FromBase64String(setting.Value); break;
                        case "ViKey1": viKey1 = System.Convert.FromBase64String(setting.Value); break;
                        case "ViKey2": viKey2 = System.Convert.FromBase64String(setting.Value); break;
                    }
				}

                if (context.BackupPhotos != null && await context.BackupPhotos.AnyAsync())
                {
                    var photos = await context.BackupPhotos.ToListAsync();

                    foreach (var item in photos)
                    {
                        // The user is looked up by the stored id in the restored data; a photo
                        // whose user no longer exists is skipped.
                        var user = await context.KeyUsers.FindAsync(item.KeyUserId);

                        // GetFileName strips directory parts, so "a/b/c.jpg" becomes "c.jpg" and
                        // every photo lands directly in the images folder.
                        string fileName = System.IO.Path.GetFileName(item.Filename);

                        if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                        {
                            continue;
                        }

                        if (user is not null && item.Photo != null && item.Photo.Any())
                        {
                            if (!System.IO.Directory.Exists(Constants.Constants.KeyUsersImagesFolderPath))
                            {
                                System.IO.Directory.CreateDirectory(Constants.Constants.KeyUsersImagesFolderPath);
                            }

                            string finalPath = System.IO.Path.Combine(Constants.Constants.KeyUsersImagesFolderPath, fileName);

                            await System.IO.File.WriteAllBytesAsync(finalPath, item.Photo);

                            // The new path is committed into the backup file, which later replaces
                            // the live database, so users point at the rewritten files.
                            user.Photo = finalPath;
                        }
                    }

                    await context.CommitAsync();
                }

                // Runs even when there were no photos. Keys are applied before the tables are
                // dropped, so a failed drop still leaves the new keys set.
                await _encryptionService.SetEncryptionKeys(key1, key2, viKey1, viKey2);

                try
                {
                    // Removing the BackupMigration history row and both extra tables makes the
                    // restored file carry only the main schema once it is copied over the live
                    // database.
                    await context.Database.BeginTransactionAsync();

                    // ExecuteSqlRawAsync sends {0} as a parameter, so the migration id is passed
                    // as a value.
                    await context.Database.ExecuteSqlRawAsync("DELETE FROM __EFMigrationsHistory WHERE MigrationId = {0}", "BackupMigration");
                    // Table names cannot be parameters; the first name comes from nameof and the
                    // second is written as a literal.
                    await context.Database.ExecuteSqlRawAsync($"DROP TABLE [{nameof(BackupStorage)}]");
                    await context.Database.ExecuteSqlRawAsync("DROP TABLE [BackupPhotos]");

                    await context.Database.CommitTransactionAsync();

                    await context.SaveChangesAsync();
                }
                catch (System.Exception)
                {
                    // The rollback undoes only the delete and drops; the rethrown exception is
                    // wrapped by the public RestoreDb.
                    await context.Database.RollbackTransactionAsync();

                    throw;
                }
            }
		}

		/// <summary>
		/// Receives the backup file's provider. The main schema is migrated with a short-lived
		/// EvvirenDbContext, then the backup schema with a BackupDbContext, which is limit-checked
		/// and returned open; the caller must dispose it.
		/// </summary>
		private async Task<BackupDbContext> VerifyDatabase(ControllerApp.Interfaces.SqLite.IEvvirenSqLiteProvider sqLiteProvider)
        {
            await using (var origContext = new EvvirenDbContext(sqLiteProvider, _limitsProvider))
            {
                if (!origContext.AllMigrationsApplied())
                {
                    await origContext.Database.MigrateAsync();
                }
            }

            var context = new BackupDbContext(sqLiteProvider, _limitsProvider);

            if (!context.AllMigrationsApplied())
            {
                await context.Database.MigrateAsync();
            }

            await CheckLimits(context);

            return context;
        }

        /// <summary>
        /// Checks KeyUser, then ControlPoint, then KeyUserAccessRights, stopping at the first one
        /// whose limit is reached; any reached limit throws LimitReached.
        /// </summary>
        private async Task CheckLimits(EvvirenDbContext newConnection)
        {
            var usersCheck = await newConnection.IsReachLimitAsync<Entities.KeyUser>(true);

            if (!usersCheck)
            {
                usersCheck = await newConnection.IsReachLimitAsync<Entities.ControlPoint>(true);
            }

            if (!usersCheck)
            {
                usersCheck = await newConnection.IsReachLimitAsync<Entities.KeyUserAccessRights>(true);
            }

            if (usersCheck)
            {
                throw new Exceptions.ServiceException(Resources.AppResource.LimitReached);
            }
        }

        /// <summary>
        /// With manual false the SQLite online backup API copies through open connections. Both
        /// calls in this file use the default true, which closes both connections and copies the
        /// file byte for byte, overwriting the destination.
        /// </summary>
        private async Task ExecuteBackup(Microsoft.Data.Sqlite.SqliteConnection sourceConnection, Microsoft.Data.Sqlite.SqliteConnection destinationConnection, bool manual = true)
        {
            if (!manual)
            {
                sourceConnection.BackupDatabase(destinationConnection);
            }
            else
            {
                await sourceConnection.CloseAsync();
                await destinationConnection.CloseAsync();

                System.IO.File.Copy(sourceConnection.DataSource, destinationConnection.DataSource, true);
            }
        }

        private void ReleasePooledConnection(EvvirenEfCoreConnection dbConnection)
        {
            // Only a pooled provider takes the connection back; with any other provider nothing is
            // released here.
            if (dbConnection != null && _sqLiteProvider is Interfaces.SqLite.IPooledSqLiteProvider<EvvirenEfCoreConnection> pooledProvider)
            {
                pooledProvider.Release(dbConnection);
            }
        }
    }
}
