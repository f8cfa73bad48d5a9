using CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>A backup that was written: where it went and the manifest written into it.</summary>
public sealed record BackupResult(string Path, BackupManifest Manifest);
