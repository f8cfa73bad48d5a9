namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// Shows a one-line message in the shell's status bar.
/// </summary>
public interface IStatusReporter
{
    void Report(StatusSeverity severity, string message);
}
