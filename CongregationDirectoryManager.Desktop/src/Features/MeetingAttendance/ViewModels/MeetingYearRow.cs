using CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;

namespace CongregationDirectoryManager.Desktop.Features.MeetingAttendance.ViewModels;

/// <summary>One month of the yearly attendance table: the service-month ordinal and its figures.</summary>
public sealed record MeetingYearRow(int Month, MeetingYearStats Stats);

/// <summary>The figures a year-table row shows; HasData false shows the "no data" note instead.</summary>
public sealed record MeetingYearStats(int MeetingCount, int TotalAttendance, int? AverageAttendance, bool HasData)
{
    public static MeetingYearStats From(MeetingTypeSummary summary) =>
        new(summary.NumberOfMeetings, summary.TotalAttendance, summary.Average, summary.HasData);
}
