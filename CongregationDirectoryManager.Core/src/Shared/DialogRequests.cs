/*
 * Carries a dialog's close request with its boolean result, and the options for exporting a group
 * list.
 */
namespace CongregationDirectoryManager.Core.Shared;

public sealed class DialogCloseRequestedEventArgs : EventArgs
{
    public DialogCloseRequestedEventArgs(bool result) => Result = result;
    public bool Result { get; }
}

public sealed record GroupListExportOptions(DateOnly ValidFrom, bool IncludeCaredForInactive);
