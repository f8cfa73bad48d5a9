/*
 * Works on the single database path given at construction. A reset clears SQLite's connection
 * pools, moves any existing file and its sidecars aside under a timestamped .broken- name, and
 * then migrates a new empty database at the original path. A snapshot copies the live database to
 * another path with SQLite's backup API and reports whether there was anything to copy.
 */
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

/// <summary>
/// Recovery-grade database operations: move-aside reset and backup-API snapshot.
/// </summary>
/// <remarks>
/// Reset moves the existing database file aside and migrates a fresh one. The snapshot uses SQLite's
/// backup API rather than a raw file copy so that it is consistent.
/// </remarks>
public sealed class SqliteDatabaseRecoveryService : IDatabaseRecoveryService
{
    private readonly string _databasePath;

    public SqliteDatabaseRecoveryService(string databasePath)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(databasePath);
        _databasePath = databasePath;
    }

    public async Task<DatabaseResetResult> ResetToInitialAsync(CancellationToken cancellationToken = default)
    {
        // Pools must be released before the move, or a pooled connection still holding the file
        // open can make the move fail.
        SqliteDatabaseFile.ClearPools();

        string? movedAside = null;
        // When no file exists nothing is moved, so MovedAsidePath stays null and the migration
        // below creates the database from scratch.
        if (File.Exists(_databasePath))
        {
            movedAside = SqliteDatabaseFile.BrokenPath(_databasePath);
            SqliteDatabaseFile.Move(_databasePath, movedAside);
        }

        DbContextOptions<CdmDbContext> options = new DbContextOptionsBuilder<CdmDbContext>()
            .UseSqlite("Data Source=" + _databasePath)
            .Options;

        await using (CdmDbContext context = new(options))
        {
            // Migrating against the now-empty path creates the file and applies every migration;
            // disposing the context afterwards releases its connection.
            await context.Database.MigrateAsync(cancellationToken).ConfigureAwait(false);
        }

        return new DatabaseResetResult
        {
            DatabasePath = _databasePath,
            MovedAsidePath = movedAside
        };
    }

    public Task<bool> SnapshotAsync(string destinationPath, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(destinationPath);
        cancellationToken.ThrowIfCancellationRequested();

        // Returns false instead of continuing, because opening a connection to a missing file
        // would create an empty database there.
        if (!File.Exists(_databasePath))
        {
            return Task.FromResult(false);
        }

        // GetFullPath makes a bare file name resolve to the current directory, so its parent
        // always exists; CreateDirectory does nothing for a directory that is already there.
        string? directory = Path.GetDirectoryName(Path.GetFullPath(destinationPath));
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        using SqliteConnection source = new("Data Source=" + _databasePath);
        using SqliteConnection destination = new("Data Source=" + destinationPath);
        source.Open();
        destination.Open();

        // The copy runs synchronously and cancellation is checked only at the start; the
        // destination's contents are replaced by the source pages.
        source.BackupDatabase(destination);
        return Task.FromResult(true);
    }
}
