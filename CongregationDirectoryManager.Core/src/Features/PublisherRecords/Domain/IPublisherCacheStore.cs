namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// Persistence for the single-publisher S-21 extraction cache.
/// </summary>
public interface IPublisherCacheStore
{
    /// <summary>
    /// Everything currently cached, keyed by root-relative path
    /// (compare case-insensitively).
    /// </summary>
    IReadOnlyDictionary<string, PublisherCacheEntry> LoadAll();

    /// <summary>
    /// Incremental update: upserts the given entries and removes the entries
    /// whose lower-cased relative paths are listed.
    /// </summary>
    void ApplyChanges(
        IReadOnlyList<PublisherCacheEntry> upserts,
        IReadOnlyCollection<string> removedPathLowers);
}
