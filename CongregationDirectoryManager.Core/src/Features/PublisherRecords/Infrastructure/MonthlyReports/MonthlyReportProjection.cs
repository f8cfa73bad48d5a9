/*
 * Immutable records carrying a monthly report import's result: projected rows with field changes
 * and warnings, and a summary of counts and row failures, paired in one projection.
 */
using System.Collections.Generic;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>
/// Unresolved defaults to false when a caller omits it.
/// </summary>
public sealed record MonthlyReportProjectedRow(
    int RowId,
    string SourceFile,
    int RowNumber,
    string DisplayName,
    MonthlyReportMatchStatus Status,
    bool WillWrite,
    IReadOnlyList<MonthlyReportFieldChange> Fields,
    IReadOnlyList<string> Warnings,
    bool Unresolved = false);

/// <summary>
/// Identifies a failed row by its number and source file, with a reason.
/// </summary>
public sealed record MonthlyReportRowFailure(
    int RowNumber,
    string Name,
    string Reason,
    string SourceFile);

public sealed record MonthlyReportImportSummary(
    int TotalRows,
    int RowsWritten,
    int FieldsWritten,
    int DroppedValues,
    int Unmatched,
    int Skipped,
    int Unresolved,
    IReadOnlyList<MonthlyReportRowFailure> Failures);

public sealed record MonthlyReportProjection(
    IReadOnlyList<MonthlyReportProjectedRow> Rows,
    MonthlyReportImportSummary Summary);
