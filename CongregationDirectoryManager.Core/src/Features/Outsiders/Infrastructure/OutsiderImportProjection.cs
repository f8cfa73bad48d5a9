/*
 * Immutable records that carry the results of an outsider import: the projected rows with their
 * counts, a per-row failure, and the run's final totals.
 */
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;

/// <summary>The projected batch ready to write, plus the run's statistics.</summary>
public sealed record OutsiderImportProjection(
    IReadOnlyList<OutsiderProjectedRow> Rows, int RowsToWrite, int FieldsChanged, int Unmatched);

/// <summary>
/// A failed row is located by its source file and row number.
/// </summary>
public sealed record OutsiderRowFailure(string SourceFile, int RowNumber, string DisplayName, string Error);

public sealed record OutsiderImportSummary(
    int TotalRows, int RowsWritten, int FieldsChanged, int Unmatched, IReadOnlyList<OutsiderRowFailure> Failures);
