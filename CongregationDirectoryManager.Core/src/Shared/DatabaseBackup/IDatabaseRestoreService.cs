namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Brings a backup back: opens it for the preview, projects what a restore in a given mode would do, and
/// restores it into the current database.
/// </summary>
public interface IDatabaseRestoreService
{
    /// <summary>
    /// Reads (and, with the password, decrypts) a backup, upgraded to the current row shape.
    /// Throws <see cref="BackupPasswordRequiredException"/> for a protected one opened without a password and
    /// <see cref="InvalidBackupException"/> for a wrong password or a damaged file.
    /// </summary>
    Task<RestoreSession> OpenAsync(string backupPath, string? password, CancellationToken cancellationToken = default);

    /// <summary>What a restore in <paramref name="mode"/> would insert and skip, per entry; nothing is written.</summary>
    Task<RestoreProjection> ProjectAsync(RestoreSession session, RestoreMode mode, CancellationToken cancellationToken = default);

    /// <summary>Restores the session's backup and returns what was inserted and skipped.</summary>
    Task<RestoreProjection> RestoreAsync(
        RestoreSession session,
        RestoreMode mode,
        IProgress<int>? progress,
        CancellationToken cancellationToken = default);
}
