namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Writes the whole database (and, by the options, the document files) into one backup file,
/// encrypted when a password is given. Progress is reported in percent.
/// </summary>
public interface IDatabaseBackupService
{
    Task<BackupResult> CreateBackupAsync(
        string destinationPath,
        string? password,
        IProgress<int>? progress,
        BackupOptions options,
        CancellationToken cancellationToken = default);

    Task<BackupResult> CreateBackupAsync(
        string destinationPath,
        string? password,
        BackupOptions options,
        CancellationToken cancellationToken = default)
        => CreateBackupAsync(destinationPath, password, progress: null, options, cancellationToken);

    Task<BackupResult> CreateBackupAsync(
        string destinationPath,
        IProgress<int>? progress,
        BackupOptions options,
        CancellationToken cancellationToken = default)
        => CreateBackupAsync(destinationPath, password: null, progress, options, cancellationToken);
}
