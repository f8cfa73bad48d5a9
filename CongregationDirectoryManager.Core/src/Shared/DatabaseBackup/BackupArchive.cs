using CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// A backup read into memory: its manifest, its rows (already upgraded to the current shape) and
/// the names of the document files it carries.
/// </summary>
public sealed record BackupArchive
{
    public required BackupManifest Manifest { get; init; }
    public required BackupData Data { get; init; }
    public required IReadOnlyList<string> FileEntries { get; init; }
}
