namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// The outcome of one automatic backup pass. The two warning outcomes, which the shell reports,
/// are also known as WarnedFallback and WarnedPasswordUnavailable.
/// </summary>
public enum AutomaticBackupStatus
{
    NotDue,
    Written,
    WrittenToFallbackDirectory,
    PasswordUnavailable,
    WarnedFallback = WrittenToFallbackDirectory,
    WarnedPasswordUnavailable = PasswordUnavailable,
}
