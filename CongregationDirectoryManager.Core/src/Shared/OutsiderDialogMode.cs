namespace CongregationDirectoryManager.Core.Shared;

/// <summary>Whether the outsider dialog adds a new person or edits an existing one.</summary>
public enum OutsiderDialogMode
{
    Add,
    Edit,
}
