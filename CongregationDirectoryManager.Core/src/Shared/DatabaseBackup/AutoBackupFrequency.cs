namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>The minimum gap between automatic backups.</summary>
public enum AutoBackupFrequency
{
    EveryTime,
    Daily,
    Weekly,
}
