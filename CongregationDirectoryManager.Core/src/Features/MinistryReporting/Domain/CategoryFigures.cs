namespace CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;

/// <summary>
/// The S-21 figures of one category for a month: reports received, Bible studies, and hours
/// (null for publishers, whose hours the report does not total).
/// </summary>
public sealed record CategoryFigures(int ReportCount, int BibleStudies, int? Hours)
{
    public static CategoryFigures operator +(CategoryFigures a, CategoryFigures b) => new(
        a.ReportCount + b.ReportCount,
        a.BibleStudies + b.BibleStudies,
        a.Hours is null && b.Hours is null ? null : (a.Hours ?? 0) + (b.Hours ?? 0));
}
