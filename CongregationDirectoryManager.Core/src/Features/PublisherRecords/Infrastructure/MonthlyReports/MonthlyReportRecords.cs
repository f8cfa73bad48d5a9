using System.Collections.Generic;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>
/// Existing defaults to null, so a row can be built without any manual-field data.
/// </summary>
public sealed record MonthlyReportScanRow(int RowId, string SourceFile, int RowNumber, string SheetName, string Key,
    MonthlyReportMatchStatus Status, string? MatchedPublisherKey,
    IReadOnlyList<MonthlyReportPublisher> Candidates, RawMonthlyReportRow Raw,
    MonthlyReportExistingManualFields? Existing = null);

/// <summary>
/// Year and MonthOrdinal may be null here, unlike in MonthlyReportFileDecision, where both are
/// required for each SourceFile.
/// </summary>
public sealed record MonthlyReportScanFile(string SourceFile, string GroupLabel, int? Year, int? MonthOrdinal);

public sealed record MonthlyReportPreview(IReadOnlyList<MonthlyReportScanFile> Files,
    IReadOnlyList<MonthlyReportScanRow> Rows, IReadOnlyList<MonthlyReportPublisher> KnownPublishers, int TotalRows,
    int MatchedCount, int AmbiguousCount, int UnmatchedCount);

/// <summary>
/// Opaque user-session state carried from Scan into Apply. Not meant to be inspected by
/// the UI - it exists only so Apply can re-run the merge against the same, still-unedited
/// set of rows the user is looking at.
/// </summary>
public sealed class MonthlyReportImportSession
{
    public MonthlyReportImportSession(IReadOnlyList<MonthlyReportScanRow> rows,
        IReadOnlyList<MonthlyReportScanFile> files)
    {
        Rows = rows;
        Files = files;
    }

    /// <summary>
    /// Internal, so code outside this assembly cannot read the carried rows or files; callers can
    /// only hand the session back for Apply.
    /// </summary>
    internal IReadOnlyList<MonthlyReportScanRow> Rows { get; }
    internal IReadOnlyList<MonthlyReportScanFile> Files { get; }
}

public sealed record MonthlyReportScanResult(MonthlyReportPreview Preview, MonthlyReportImportSession Session);

public sealed record MonthlyReportFileDecision(string SourceFile, int Year, int MonthOrdinal);
