namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// The upgrade steps registered with the backup import, one per historical shape change.
/// </summary>
public static class BackupUpgrades
{
    /// <summary>
    /// Each upgrader names the backup version it upgrades from through FromVersion.
    /// </summary>
    public static readonly IReadOnlyList<IBackupUpgrader> Production =
    [
        new V1MonthlyRecordDaysUpgrader()
    ];
}
