/*
 * Bundles one opened backup archive with the file path and optional password it was opened with,
 * so the restore confirmation flow can show the manifest and later use the same archive; only the
 * manifest is public.
 */
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

using CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>
/// One backup archive opened for the restore confirmation flow.
/// </summary>
public sealed class RestoreSession
{
    public RestoreSession(BackupArchive archive, string backupPath, string? password)
    {
        ArgumentNullException.ThrowIfNull(archive);
        // Only the archive and path are checked here; a null password is accepted as given.
        ArgumentException.ThrowIfNullOrWhiteSpace(backupPath);

        Archive = archive;
        BackupPath = backupPath;
        Password = password;
    }

    public BackupManifest Manifest => Archive.Manifest;

    internal BackupArchive Archive { get; }

    internal string BackupPath { get; }

    internal string? Password { get; }
}
