namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Works on the database file itself, for when the database cannot be opened normally.
/// </summary>
public interface IDatabaseRecoveryService
{
    /// <summary>Moves the current file aside and creates a freshly migrated database.</summary>
    Task<DatabaseResetResult> ResetToInitialAsync(CancellationToken cancellationToken = default);

    /// <summary>Copies the database file to <paramref name="destinationPath"/>; false when there is no file.</summary>
    Task<bool> SnapshotAsync(string destinationPath, CancellationToken cancellationToken = default);
}
