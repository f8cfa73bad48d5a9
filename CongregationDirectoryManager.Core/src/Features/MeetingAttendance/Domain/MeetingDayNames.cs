using CongregationDirectoryManager.Core.Localization;
using System;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

/// <summary>
/// Localised, display-only names for service weekdays (Midweek Meeting and Weekend Meeting days).
/// </summary>
/// <remarks>
/// <para>
/// This is presentation only. The persisted day-of-week index is unchanged.
/// </para>
/// </remarks>
public static class MeetingDayNames
{
    /// <summary>Day order for the meeting-day dropdowns — Monday first.</summary>
    public static readonly DayOfWeek[] MondayFirst =
    [
        DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday,
        DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday
    ];

    /// <summary>The localised weekday name for <paramref name="day"/>.</summary>
    public static string Label(DayOfWeek day) => day switch
    {
        DayOfWeek.Monday    => Strings.DayMonday,
        DayOfWeek.Tuesday   => Strings.DayTuesday,
        DayOfWeek.Wednesday => Strings.DayWednesday,
        DayOfWeek.Thursday  => Strings.DayThursday,
        DayOfWeek.Friday    => Strings.DayFriday,
        DayOfWeek.Saturday  => Strings.DaySaturday,
        _                   => Strings.DaySunday
    };
}
