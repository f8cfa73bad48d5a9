using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;

/// <summary>
/// Result of one export: people written, files written, the destination and the files that failed.
/// </summary>
public sealed record OutsiderExportSummary(
    int WrittenCount,
    int FileCount,
    string Destination,
    IReadOnlyList<PublisherLoadFailure> Failures);
