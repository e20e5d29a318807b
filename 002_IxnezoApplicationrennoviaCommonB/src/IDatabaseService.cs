/*
 * Declares database upkeep operations, each returning a Result: create and migrate, move to a new
 * location, optimize, and back up or restore through a file path.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services
{
    public interface IDatabaseService
    {
        Result EnsureDatabaseCreatedAndMigrated();
        Result MoveDatabase(string newDatabaseLocation);
        Result OptimizeDatabase();
        Result BackupDatabase(string backupFilePath);
        Result RestoreDatabase(string backupFilePath);
    }
}
