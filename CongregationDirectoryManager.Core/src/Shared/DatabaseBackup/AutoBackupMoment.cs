namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// When the automatic backup runs. Startup and OnExit are the names some callers use for
/// AtStartup and AtExit; both names stand for the same value.
/// </summary>
public enum AutoBackupMoment
{
    AtStartup,
    AtExit,
    Startup = AtStartup,
    OnExit = AtExit,
}
