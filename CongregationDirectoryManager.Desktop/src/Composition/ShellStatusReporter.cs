/*
 * Keeps the latest status message and severity in observable properties that raise change
 * notifications whenever Report replaces them.
 */
using CongregationDirectoryManager.Core.Shared;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CongregationDirectoryManager.Desktop.Composition;

public sealed partial class ShellStatusReporter : ObservableObject, IStatusReporter
{
    [ObservableProperty]
    public partial string StatusText { get; private set; } = "";

    [ObservableProperty]
    public partial StatusSeverity StatusSeverity { get; private set; }

    public void Report(StatusSeverity severity, string message)
    {
        ArgumentNullException.ThrowIfNull(message);
        // Severity is set before the text, so a listener reacting to the StatusText change already
        // sees the matching severity.
        StatusSeverity = severity;
        StatusText = message;
    }
}
