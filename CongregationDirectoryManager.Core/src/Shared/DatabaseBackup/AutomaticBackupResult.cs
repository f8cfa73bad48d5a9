namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// What one automatic-backup pass produced — the file written and where it was written.
/// </summary>
/// <remarks>
/// Recorded precisely so a fallback can be noticed. A user who picks their own synced folder and that folder
/// disappears should get a backup somewhere safe — but somewhere safe they aren't watching, so quietly
/// switching destination would breed a false sense of security. The caller (<c>MainViewModel</c>) surfaces
/// <see cref="UsedFallbackDirectory"/> so the item appears in the Backup / Restore page and the settings
/// page can name the folder it's actually using — the same notification channel the re-encrypt recovery
/// result uses, rather than a second one. The settings page reads live local folder state too, so the
/// notice and the page agree.
/// </remarks>
/// <param name="Path">The full path of the backup file that was created.</param>
/// <param name="UsedFallbackDirectory"><see langword="true"/> when the configured folder was unusable and the backup was written to the fallback.</param>
public sealed record AutomaticBackupResult(string Path, bool UsedFallbackDirectory);
