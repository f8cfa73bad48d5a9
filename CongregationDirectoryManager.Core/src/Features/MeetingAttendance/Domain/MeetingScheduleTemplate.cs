namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

/// <summary>
/// The weekday and start time of the Midweek and Weekend meetings for one season of a service year.
/// </summary>
public sealed record MeetingScheduleTemplate(
    DayOfWeek MidweekDay,
    TimeOnly MidweekTime,
    DayOfWeek WeekendDay,
    TimeOnly WeekendTime)
{
    /// <summary>The arrangement used before any values have been chosen.</summary>
    public static MeetingScheduleTemplate Default { get; } =
        new(DayOfWeek.Wednesday, new TimeOnly(18, 30), DayOfWeek.Sunday, new TimeOnly(10, 0));
}
