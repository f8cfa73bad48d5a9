namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>How a scanned row found its publisher: exactly one, several same-name people, or none.</summary>
public enum ContactMatchStatus
{
    Matched,
    Ambiguous,
    Unmatched,
}
