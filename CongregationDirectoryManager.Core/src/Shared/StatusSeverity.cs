namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// How a status-bar message is shown. <see cref="Information"/> is the name some callers use for
/// <see cref="Info"/>; both are the same value.
/// </summary>
public enum StatusSeverity
{
    Info,
    Success,
    Warning,
    Error,
    Information = Info,
}
