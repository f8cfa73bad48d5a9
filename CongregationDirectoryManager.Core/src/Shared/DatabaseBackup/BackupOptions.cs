namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// What to include in a backup ZIP.
/// </summary>
public sealed record BackupOptions(bool IncludeDocumentFiles = true);
