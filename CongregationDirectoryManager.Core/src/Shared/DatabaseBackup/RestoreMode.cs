namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>How a restore treats the current database: merged into, or replaced.</summary>
public enum RestoreMode
{
    Merge,
    Replace,
}
