/*
 * Immutable summaries at three levels: one meeting type, one service month pairing midweek and
 * weekend, and a year with its months and per-type totals. Blank marks a type with no data.
 */
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;

public sealed record MeetingTypeSummary(
    int NumberOfMeetings,
    int TotalAttendance,
    int? OnSite,
    int? Online,
    int? Average,
    bool HasData)
{
    public static MeetingTypeSummary Blank { get; } = new(0, 0, null, null, null, false);
}

public sealed record MeetingMonthSummary(
    int ServiceMonthOrdinal,
    MeetingTypeSummary Midweek,
    MeetingTypeSummary Weekend)
{
    /// <summary>
    /// Any type other than Midweek selects the weekend summary.
    /// </summary>
    public MeetingTypeSummary For(MeetingType type) => type == MeetingType.Midweek ? Midweek : Weekend;
}

public sealed record MeetingYearSummary(
    int Year,
    IReadOnlyList<MeetingMonthSummary> Months,
    MeetingTypeSummary MidweekTotals,
    MeetingTypeSummary WeekendTotals)
{
    public MeetingTypeSummary TotalsFor(MeetingType type) => type == MeetingType.Midweek ? MidweekTotals : WeekendTotals;
}
