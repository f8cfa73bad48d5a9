/*
 * Immutable inputs for the add-publisher dialog: the active year, the groups it can offer, and
 * existing publishers looked up by string key.
 */
namespace CongregationDirectoryManager.Core.Shared;

public sealed record AddPublisherDialogContext(
    int ActiveYear,
    IReadOnlyList<string> AvailableGroups,
    IReadOnlyDictionary<string, ExistingPublisherSummary> ExistingIdentityHashes);

public sealed record ExistingPublisherSummary(string Key, string DisplayName, bool IsDeleted);
