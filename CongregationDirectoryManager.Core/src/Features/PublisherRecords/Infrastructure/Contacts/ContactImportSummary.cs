using System.Collections.Generic;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Outcome of a contact-spreadsheet import: total scanned, distinct
/// publishers matched, fields written, fresh publishers added (active /
/// inactive), rows skipped, and a list of per-row failures.
/// </summary>
public sealed record ContactImportSummary(
    int TotalRows,
    int UpdatedPublishers,
    int FieldsWritten,
    int CreatedActive,
    int CreatedInactive,
    int Skipped,
    IReadOnlyList<ContactRowFailure> Failures
)
{
    /// <summary>
    /// Shared all-zero summary with an empty, non-null failure list; as a getter-only static
    /// property it is built once, so every caller receives the same instance.
    /// </summary>
    public static ContactImportSummary Empty { get; } = new(
        TotalRows: 0,
        UpdatedPublishers: 0,
        FieldsWritten: 0,
        CreatedActive: 0,
        CreatedInactive: 0,
        Skipped: 0,
        Failures: System.Array.Empty<ContactRowFailure>());
}
