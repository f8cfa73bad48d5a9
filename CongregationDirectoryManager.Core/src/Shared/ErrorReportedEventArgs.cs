namespace CongregationDirectoryManager.Core.Shared;

using System;

/// <summary>
/// Payload of a "error surfaced" event raised by a VM. The UI's modal coordinator
/// subscribes and renders these, so the VM stays free of dialog coupling.
/// </summary>
public sealed class ErrorReportedEventArgs(string title, string message) : EventArgs {
    /// <summary>
    /// Null title or message throws here at construction, so a subscriber rendering the event can
    /// read both without null checks.
    /// </summary>
    public string Title { get; } = title ?? throw new ArgumentNullException(nameof(title));
    public string Message { get; } = message ?? throw new ArgumentNullException(nameof(message));
}
