using System.Collections.Generic;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>Immutable projection of a parsed scan plus match results.</summary>
public sealed record ContactImportPreview(
    int TotalRows,
    int MatchedCount,
    int AmbiguousCount,
    int UnmatchedCount,
    IReadOnlyList<ContactScanRow> Rows,
    IReadOnlyList<ContactMatchCandidate> KnownPublishers,
    IReadOnlyList<ContactRowFailure> ParseFailures);
