namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>The user's pick for a swapped-name pair: two people, or one person under two spellings.</summary>
public enum DuplicateResolution
{
    KeepSeparate,
    Merge,
}
