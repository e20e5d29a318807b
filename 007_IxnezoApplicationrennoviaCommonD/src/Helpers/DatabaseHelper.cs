using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using System;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Data.Helpers
{
    /// <summary>
    /// Helper class for database operations including creation, migration, optimization, backup and restore.
    /// </summary>
    public class DatabaseHelper
    {
        private readonly RennoViaDbContext _dbContext;

        /// <summary>
        /// The context is required; a null argument fails here rather than on first use.
        /// </summary>
        public DatabaseHelper(RennoViaDbContext dbContext)
        {
            _dbContext = dbContext ?? throw new ArgumentNullException(nameof(dbContext));
        }

        /// <summary>
        /// Ensures the database is created and all migrations are applied.
        /// </summary>
        public bool EnsureDatabaseCreatedAndMigrated()
        {
            // The return value is ignored, so this check does not stop creation or migration when
            // no connection is possible.
            _dbContext.CanConnect();
            if (!_dbContext.EnsureDatabase())
            {
                throw new InvalidOperationException("Database creation or schema update failed.");
            }
            // Migrate runs only when migrations are pending, so an up-to-date database is left
            // unchanged.
            var pending = _dbContext.Database.GetPendingMigrations().ToList();
            if (pending.Any())
            {
                _dbContext.Database.Migrate();
            }
            // Returns true whenever no exception is thrown; failures surface as exceptions, never
            // as false.
            return true;
        }

        /// <summary>
        /// Closes all database connections gracefully.
        /// </summary>
        public void CloseConnections()
        {
            _dbContext.Database.CloseConnection();
        }

        /// <summary>
        /// Gets the connection string for the current DB context.
        /// </summary>
        public string GetConnectionString()
        {
            // Yields an empty string when the context has no connection string, so the raw
            // connections below would open with an empty data source.
            return _dbContext.Database.GetConnectionString() ?? string.Empty;
        }

        /// <summary>
        /// Runs VACUUM, ANALYZE and REINDEX on the database.
        /// </summary>
        public void OptimizeDatabase()
        {
            // A separate connection is opened because VACUUM cannot run inside a transaction that
            // the context might hold open.
            string connectionString = GetConnectionString();
            using (var connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // VACUUM runs first so ANALYZE and REINDEX see the compacted file.
                    command.CommandText = "VACUUM;";
                    command.ExecuteNonQuery();
                }
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "ANALYZE;";
                    command.ExecuteNonQuery();
                }
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "REINDEX;";
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Backups the database to the given file path.
        /// </summary>
        public void BackupDatabase(string backupFilePath)
        {
            // The live database is the source and the file at backupFilePath is the target; an
            // existing target is overwritten.
            string connectionString = GetConnectionString();
            using (var onlyConnection = new SqliteConnection(connectionString))
            using (var backupConnection = new SqliteConnection($"Data Source={backupFilePath}"))
            {
                onlyConnection.Open();
                backupConnection.Open();
                onlyConnection.BackupDatabase(backupConnection);
            }
        }

        /// <summary>
        /// Restores the database from the given backup file path.
        /// </summary>
        public void RestoreDatabase(string backupFilePath)
        {
            string connectionString = GetConnectionString();
            // Direction is reversed from BackupDatabase: the backup file is the source and the
            // live database is overwritten.
            using (var backupConnection = new SqliteConnection($"Data Source={backupFilePath}"))
            using (var restoreConnection = new SqliteConnection(connectionString))
            {
                backupConnection.Open();
                restoreConnection.Open();
                backupConnection.BackupDatabase(restoreConnection);
            }
        }
    }
}
