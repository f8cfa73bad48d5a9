/*
 * Immutable records for monthly report data: a report file with its typed rows, and sheet data
 * holding raw rows whose fields are all kept as strings.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

public sealed record MonthlyReportFile(
    string FileBaseName,
    string GroupLabel,
    string OverseerName,
    int Year,
    int DefaultMonthOrdinal,
    IReadOnlyList<MonthlyReportRow> Rows)
{
    /// <summary>
    /// An overseer name that is null, empty or whitespace drops the parenthesised part, leaving
    /// only the group label before the fixed title.
    /// </summary>
    public string HeaderTitle => string.IsNullOrWhiteSpace(OverseerName)
        ? $"{GroupLabel} — Sprawozdanie miesięczne"
        : $"{GroupLabel} ({OverseerName}) — Sprawozdanie miesięczne";
}

public sealed record RawMonthlyReportRow(
    int RowNumber,
    string Key,
    string DisplayName,
    string Participated,
    string BibleStudies,
    string AuxiliaryPioneer,
    string Hours,
    string Remarks,
    bool HasLegacyFields = false);

/// <summary>
/// Year, month and group label are nullable, so sheet data can exist without them.
/// </summary>
public sealed record MonthlyReportSheetData(
    string SourceFile,
    int? Year,
    int? MonthOrdinal,
    string? GroupLabel,
    IReadOnlyList<RawMonthlyReportRow> Rows);
