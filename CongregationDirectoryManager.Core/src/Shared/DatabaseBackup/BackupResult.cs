using CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>A backup that was written: where it went and the manifest written into it.</summary>
public sealed record BackupResult(string Path, BackupManifest Manifest)
{
    /// <summary>Data rows written, over every entry.</summary>
    public int TotalRows => Manifest.RowCounts.Values.Sum();

    /// <summary>Document originals carried in the bundle, and their size before compression.</summary>
    public int DocumentFileCount { get; init; }

    public long DocumentFileBytes { get; init; }
}
