using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>How many files the export read, how many cards it wrote, and which files it could not use.</summary>
public sealed record CircuitOverseerVisitExportSummary(
    int FileCount,
    int CardsExported,
    string DestinationFolder,
    IReadOnlyList<PublisherLoadFailure> Failures);
