/*
 * Records that hold the choices made for monthly report rows: row values are built from a raw row
 * plus any existing manual fields, and each row decision pairs an action and a target publisher
 * key with optional values.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

public sealed record MonthlyReportRowValues(
    string Participated,
    string BibleStudies,
    string AuxiliaryPioneer,
    string Hours,
    string Remarks,
    string IllnessDays = "",
    string VacationDays = "",
    string OtherActivityHours = "",
    string OtherActivityDescription = "")
{
    /// <summary>
    /// Copies the five report fields from the raw row and takes the four manual fields from
    /// existing, using empty strings when existing is null.
    /// </summary>
    public static MonthlyReportRowValues FromRaw(
        RawMonthlyReportRow raw,
        MonthlyReportExistingManualFields? existing = null)
        => new(
            raw.Participated,
            raw.BibleStudies,
            raw.AuxiliaryPioneer,
            raw.Hours,
            raw.Remarks,
            existing?.IllnessDays ?? "",
            existing?.VacationDays ?? "",
            existing?.OtherActivityHours ?? "",
            existing?.OtherActivityDescription ?? "");
}

public sealed record MonthlyReportRowDecision(
    int RowId,
    MonthlyReportRowAction Action,
    string TargetPublisherKey,
    MonthlyReportRowValues? Values = null,
    IReadOnlySet<string>? ResolvedFields = null);

public sealed record MonthlyReportDecisions(
    IReadOnlyList<MonthlyReportFileDecision> Files,
    IReadOnlyList<MonthlyReportRowDecision> Rows);
