/*
 * Outcome of the add-publisher dialog: either the submitted form data or the key of an existing
 * publisher to open.
 */
namespace CongregationDirectoryManager.Core.Shared;

public abstract record AddPublisherDialogResult
{
    public sealed record Submitted(AddPublisherFormData Data) : AddPublisherDialogResult;

    public sealed record OpenExisting(string Key) : AddPublisherDialogResult;
}
