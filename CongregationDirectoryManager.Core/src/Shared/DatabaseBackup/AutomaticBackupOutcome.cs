namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// What one automatic-backup pass did. <see cref="Status"/> is what a caller reports when the pass
/// didn't produce a backup — none was due, or the backups couldn't be protected — so a UI depends on
/// this shape rather than on whether it holds the concrete runner.
/// </summary>
/// <param name="Status">How the pass ended.</param>
/// <param name="Path">The new backup's full path — set only when <see cref="Status"/> is
/// <see cref="AutomaticBackupStatus.Written"/> or <see cref="AutomaticBackupStatus.WrittenToFallbackDirectory"/>.</param>
public sealed record AutomaticBackupOutcome(AutomaticBackupStatus Status, string? Path = null);
