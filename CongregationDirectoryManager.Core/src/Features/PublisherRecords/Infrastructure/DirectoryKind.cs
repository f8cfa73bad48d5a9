namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>What an imported kartoteka folder holds: one service group, or inactive publishers.</summary>
public enum DirectoryKind
{
    Group,
    Inactive,
}
