using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Helpers;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using AutoMapper;
using System;
using System.IO;

namespace Ixnezo.Application.rennovia.Common.Business.Services
{
    /// <summary>
    /// Provides service implementation for database operations including initialization, migration, and maintenance.
    /// This service handles database-level operations that are separate from general settings management.
    /// </summary>
    public class DatabaseService : BaseService, IDatabaseService
    {
        private readonly DatabaseHelper _databaseHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseService"/> class.
        /// </summary>
        /// <param name="logger">The logger instance for recording service operations.</param>
        /// <param name="databaseHelper">The helper responsible for low-level database operations and connection management.</param>
        /// <param name="mapper">The AutoMapper instance for object-to-object mapping.</param>
        /// <param name="option">The configuration options containing database settings.</param>
        /// <exception cref="ArgumentNullException">Thrown when the database helper is null.</exception>
        public DatabaseService(
            ILogger<DatabaseService> logger,
            DatabaseHelper databaseHelper,
            IMapper mapper,
            IOption option) : base(logger, mapper, option)
        {
            // Only the helper is checked for null here; the logger, mapper and options are handed
            // to the base class.
            _databaseHelper = databaseHelper ?? throw new ArgumentNullException(nameof(databaseHelper));
        }

        /// <summary>
        /// Ensures database exists and has been migrated to the latest version.
        /// </summary>
        /// <returns>
        /// A <see cref="Result"/> indicating success.
        /// </returns>
        /// <exception cref="CodeException">
        /// Thrown when database creation or migration fails with code 2001.
        /// </exception>
        public Result EnsureDatabaseCreatedAndMigrated()
        {
            // Every public method runs its body through the base class's Operation, and the
            // validation checks throw inside it as well.
            return Operation<Result>(() =>
            {
                Logger.LogInformation("Ensuring database is created and migrations are applied");

                try
                {
                    _databaseHelper.EnsureDatabaseCreatedAndMigrated();
                    Logger.LogInformation("Database ensured successfully");
                    return new Result();
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Failed to ensure database created and migrated");
                    throw new CodeException(ErrorCodes.Database.MigrationFailed, "Failed to ensure database is created and migrated", ex);
                }
            });
        }

        /// <summary>
        /// Copies the database to a new location.
        /// This method is used when the user wants to store the database outside of the default folder.
        /// </summary>
        /// <param name="newDatabaseLocation">
        /// The new file path where the database should be copied to.
        /// </param>
        /// <returns>
        /// A <see cref="Result"/> indicating success.
        /// </returns>
        /// <exception cref="CodeException">
        /// Thrown with specific error codes for different failure scenarios:
        /// - 4002: When newDatabaseLocation is null or whitespace
        /// - 2000: When source database file doesn't exist
        /// - 2004: When database move operation fails
        /// </exception>
        /// <remarks>
        /// 1. All database connections are closed before the copy operation
        /// 2. WAL and SHM files are copied as well when they exist
        /// 3. Configuration settings must be updated to point to the new database location
        /// </remarks>
        public Result MoveDatabase(string newDatabaseLocation)
        {
            return Operation(() =>
            {
                if (string.IsNullOrWhiteSpace(newDatabaseLocation))
                {
                    throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "New database location");
                }

                Logger.LogInformation("Moving database to new location: {Location}", newDatabaseLocation);

                // The source is always the path from the options, not the location of an earlier
                // copy. The new file is used only once the options point at it, as the warning
                // logged on success says.
                var currentLocation = Option.DatabaseFilePath;

                if (!File.Exists(currentLocation))
                {
                    throw new CodeException(ErrorCodes.Database.ConnectionFailed, $"Database file not found at: {currentLocation}");
                }

                // Ensure destination directory exists
                var directory = Path.GetDirectoryName(newDatabaseLocation);
                // GetDirectoryName returns an empty string for a bare file name, which means the
                // current directory, so nothing is created in that case.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Connections are closed before anything is copied so the file is not read while
                // open handles may still be writing to it. The file at the current location is
                // left in place; the method copies rather than moves, despite its name and log
                // messages.
                try
                {
                    // Close all connections before moving
                    _databaseHelper.CloseConnections();

                    // Copy the database
                    File.Copy(currentLocation, newDatabaseLocation, true);

                    // Also copy WAL and SHM files if they exist
                    var walFile = currentLocation + "-wal";
                    var shmFile = currentLocation + "-shm";

                    // The -wal and -shm companions are copied under the same suffixes next to the
                    // destination so that changes still held in the write-ahead log travel with
                    // the main file. Each one is optional and is copied only if it exists; files
                    // already at the destination are overwritten.
                    if (File.Exists(walFile))
                    {
                        File.Copy(walFile, newDatabaseLocation + "-wal", true);
                    }
                    if (File.Exists(shmFile))
                    {
                        File.Copy(shmFile, newDatabaseLocation + "-shm", true);
                    }

                    Logger.LogInformation("Database moved successfully to: {Location}", newDatabaseLocation);
                    Logger.LogWarning("Note: Application configuration must be updated to use the new database location");

                    return new Result();
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Failed to move database to: {Location}", newDatabaseLocation);
                    // Anything thrown inside the try, including a failure to close connections, is
                    // reported as 2004 with the original exception kept as the inner one. The 4002
                    // and 2000 checks and the directory creation sit outside the try, so those
                    // failures do not become 2004.
                    throw new CodeException(ErrorCodes.Database.MoveFailed, $"Failed to move database", ex);
                }
            });
        }

        /// <summary>
        /// Optimizes the database.
        /// </summary>
        /// <returns>
        /// A <see cref="Result"/> indicating success.
        /// </returns>
        /// <exception cref="CodeException">
        /// Thrown when database optimization fails with code 2005.
        /// </exception>
        public Result OptimizeDatabase()
        {
            return Operation(() =>
            {
                Logger.LogInformation("Optimizing database");

                try
                {
                    _databaseHelper.OptimizeDatabase();
                    Logger.LogInformation("Database optimized successfully");
                    return new Result();
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Failed to optimize database");
                    throw new CodeException(ErrorCodes.Database.OptimizationFailed, "Failed to optimize database", ex);
                }
            });
        }

        /// <summary>
        /// Creates a backup copy of the current database at the specified location.
        /// </summary>
        /// <param name="backupFilePath">The file path where the database backup should be created.</param>
        /// <returns>
        /// A <see cref="Result"/> indicating success.
        /// </returns>
        /// <exception cref="CodeException">
        /// Thrown with specific error codes for different failure scenarios:
        /// - 4002: When backupFilePath is null or whitespace
        /// - 2000: When source database file doesn't exist
        /// - 2002: When backup operation fails
        /// </exception>
        public Result BackupDatabase(string backupFilePath)
        {
            return Operation(() =>
            {
                if (string.IsNullOrWhiteSpace(backupFilePath))
                {
                    throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Backup file path");
                }

                Logger.LogInformation("Creating database backup at: {BackupPath}", backupFilePath);

                var currentLocation = Option.DatabaseFilePath;

                // The source is checked before any directory is created, so a missing database
                // leaves the file system unchanged.
                if (!File.Exists(currentLocation))
                {
                    throw new CodeException(ErrorCodes.Database.ConnectionFailed, $"Database file not found at: {currentLocation}");
                }

                // Ensure backup directory exists
                var directory = Path.GetDirectoryName(backupFilePath);
                // The backup directory is created here, before the helper is called, so the helper
                // receives a path whose folder already exists.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                try
                {
                    // Unlike the copy and restore paths, no connections are closed before the
                    // backup; the helper is given the open database.
                    _databaseHelper.BackupDatabase(backupFilePath);

                    Logger.LogInformation("Database backup created successfully at: {BackupPath}", backupFilePath);
                    return new Result();
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Failed to create database backup at: {BackupPath}", backupFilePath);
                    throw new CodeException(ErrorCodes.Database.BackupFailed, "Failed to create database backup", ex);
                }
            });
        }

        /// <summary>
        /// Restores the database from a backup file, replacing the current database.
        /// </summary>
        /// <param name="backupFilePath">The path to the backup file to restore from.</param>
        /// <returns>
        /// A <see cref="Result"/> indicating success.
        /// </returns>
        /// <exception cref="CodeException">
        /// Thrown with specific error codes for different failure scenarios:
        /// - 4002: When backupFilePath is null or whitespace
        /// - 2006: When backup file doesn't exist
        /// - 2003: When restore operation fails
        /// </exception>
        /// <remarks>
        /// 1. This operation will OVERWRITE the existing database
        /// 2. A safety copy of the current database is created before restoring
        /// 3. The application should be restarted after restoration
        /// </remarks>
        public Result RestoreDatabase(string backupFilePath)
        {
            return Operation(() =>
            {
                if (string.IsNullOrWhiteSpace(backupFilePath))
                {
                    throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "Backup file path");
                }

                Logger.LogInformation("Restoring database from backup: {BackupPath}", backupFilePath);

                // The backup file must exist before any connection is closed or the current
                // database is touched.
                if (!File.Exists(backupFilePath))
                {
                    // Unlike the other codes, this one also passes the backup path to the
                    // exception as an argument array.
                    throw new CodeException(ErrorCodes.Database.BackupNotFound, "Backup file not found at: " + backupFilePath, [backupFilePath]);
                }

                var currentLocation = Option.DatabaseFilePath;

                // As in the other methods, any failure while closing connections, making the
                // safety copy or restoring is reported as 2003. The 4002 and 2006 checks stay
                // outside the try so they keep their own codes.
                try
                {
                    // Close all connections before restore
                    _databaseHelper.CloseConnections();

                    // The safety copy is made only when a current database file exists; with no
                    // file the restore goes ahead without one. The timestamp has one-second
                    // precision, so two restores within the same second produce the same name and
                    // the later copy overwrites the earlier one.
                    if (File.Exists(currentLocation))
                    {
                        // Create safety backup of current database before restore
                        var safetyBackup = $"{currentLocation}.before-restore.{DateTime.Now:yyyyMMddHHmmss}";
                        // Only the main file is copied here; any -wal or -shm files beside it are
                        // not part of the safety copy.
                        File.Copy(currentLocation, safetyBackup, true);
                        Logger.LogInformation("Created safety backup of current database at: {SafetyBackupPath}", safetyBackup);
                    }

                    // Connections closed above are not reopened here, which is why a restart is
                    // advised afterwards.
                    _databaseHelper.RestoreDatabase(backupFilePath);

                    Logger.LogInformation("Database restored successfully");
                    Logger.LogWarning("Application should be restarted to refresh database connections");


                    return new Result();
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Failed to restore database from: {BackupPath}", backupFilePath);
                    throw new CodeException(ErrorCodes.Database.RestoreFailed, $"Failed to restore database", ex);
                }
            });
        }
    }
}
