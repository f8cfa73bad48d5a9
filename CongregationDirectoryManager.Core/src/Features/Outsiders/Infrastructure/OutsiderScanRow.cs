using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;

/// <summary>
/// One parsed Outsiders surveillance report row plus its resolved match status.
/// </summary>
/// <param name="RowId">Report row identifier (row number in the parsed report).</param>
/// <param name="SourceFile">Source report file name.</param>
/// <param name="ServiceYear">Service year the report covers.</param>
/// <param name="Period">Reporting period.</param>
/// <param name="RowNumber">One-based row number within the period.</param>
/// <param name="DisplayName">Person name as printed on the report.</param>
/// <param name="Status">Resolved match status.</param>
/// <param name="MatchedId">Universal database Id when <paramref name="Status"/> is <see cref="OutsiderMatchStatus.Matched"/>; otherwise <see langword="null"/>.</param>
/// <param name="Raw">Raw parsed source row used to project field changes.</param>
public sealed record OutsiderScanRow(
    int RowId,
    string SourceFile,
    int ServiceYear,
    int Period,
    int RowNumber,
    string DisplayName,
    OutsiderMatchStatus Status,
    int? MatchedId,
    RawOutsiderRow Raw);

/// <summary>
/// Immutable handoff session emitted after a scan completes, owning the
/// full parsed row list for later read-only planning and projection steps.
/// </summary>
/// <param name="Rows">All parsed Outsiders rows with their resolved statuses.</param>
public sealed record OutsiderImportSession(IReadOnlyList<OutsiderScanRow> Rows);

/// <summary>
/// Total/Matched/Unmatched count summary projected from a single in-memory parsed Outsiders result.
/// </summary>
/// <param name="TotalRows">Total parsed rows across all reports in the scan.</param>
/// <param name="Matched">Rows that match an existing master record.</param>
/// <param name="Unmatched">Rows that could not be matched to an existing master record.</param>
public sealed record OutsiderScanPreview(int TotalRows, int Matched, int Unmatched);

/// <summary>
/// Result produced by a scan of an in-memory parsed
/// Outsiders result: a count projection plus a full immutable handoff session.
/// </summary>
/// <param name="Preview">Count summary projected from the parsed rows.</param>
/// <param name="Session">Immutable handoff session owning the parsed rows.</param>
public sealed record OutsiderScanResult(OutsiderScanPreview Preview, OutsiderImportSession Session);

/// <summary>
/// A single field-level value comparison between a master record and its projected import value.
/// </summary>
/// <param name="Label">Field display label.</param>
/// <param name="OldValue">Current master record value; may be <see langword="null"/> when
/// there is no existing record.</param>
/// <param name="NewValue">Projected import value.</param>
/// <param name="Changed">Whether <paramref name="OldValue"/> and <paramref name="NewValue"/> differ.</param>
public sealed record OutsiderFieldChange(string Label, string? OldValue, string? NewValue, bool Changed);

/// <summary>
/// A single projected import row with per-field value deltas.
/// </summary>
/// <param name="RowId">Report row identifier.</param>
/// <param name="SourceFile">Source report file name.</param>
/// <param name="RowNumber">One-based row number within the period.</param>
/// <param name="DisplayName">Person name as printed on the report.</param>
/// <param name="Status">Resolved match status.</param>
/// <param name="FieldsChanged">Count of changed fields in <paramref name="Changes"/>.</param>
/// <param name="Changes">Field deltas between the master record and the projected import value.</param>
/// <param name="Warning">Warning text for the row;
/// <see langword="null"/> when no warning applies.</param>
public sealed record OutsiderProjectedRow(
    int RowId,
    string SourceFile,
    int RowNumber,
    string DisplayName,
    OutsiderMatchStatus Status,
    int FieldsChanged,
    IReadOnlyList<OutsiderFieldChange> Changes,
    string? Warning);
