using System.Globalization;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

/// <summary>
/// The weekday and start time of a service year's two meetings.
/// </summary>
/// <param name="SeptemberToDecember">The arrangement for September through December.</param>
/// <param name="JanuaryToAugust">The arrangement for January through August.</param>
/// <remarks>
/// <para>
/// The weekday and time are not always the same from season to season: many congregations
/// meet earlier from January to August.
/// </para>
/// </remarks>
public sealed record MeetingSchedule(
    MeetingScheduleTemplate SeptemberToDecember,
    MeetingScheduleTemplate JanuaryToAugust)
{
    /// <summary>
    /// Both FormatTime and ParseTime use this format, so stored times round-trip. Changing it makes
    /// every previously stored time fail to parse and fall back to a default.
    /// </summary>
    private const string TimeFormat = "HH:mm";
    private const int MonthsInYear = 12;

    /// <summary>
    /// A schedule that uses the same arrangement for both seasons.
    /// </summary>
    /// <exception cref="ArgumentNullException"><paramref name="template"/> is <see langword="null"/>.</exception>
    public static MeetingSchedule Uniform(MeetingScheduleTemplate template)
    {
        ArgumentNullException.ThrowIfNull(template);
        return new MeetingSchedule(template, template);
    }

    /// <summary>
    /// <see langword="true"/> when both seasons use the same arrangement.
    /// </summary>
    public bool IsUniform => SeptemberToDecember == JanuaryToAugust;

    /// <summary>
    /// The arrangement that applies to a service-month ordinal (0=September … 3=December, 4=January … 11=August).
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="serviceMonthOrdinal"/> is not in 0–11.</exception>
    public MeetingScheduleTemplate For(int serviceMonthOrdinal)
    {
        if (serviceMonthOrdinal is < 0 or >= MonthsInYear)
        {
            throw new ArgumentOutOfRangeException(
                nameof(serviceMonthOrdinal), serviceMonthOrdinal,
                "Service-month ordinal must be in 0–11.");
        }

        // Ordinals 0–3 are September–December. This split must match the one in
        // MeetingScheduleScaffold.CalendarMonthOf.
        return serviceMonthOrdinal < 4
            ? SeptemberToDecember
            : JanuaryToAugust;
    }

    /// <summary>
    /// <see langword="true"/> when the service year carries at least one stored meeting day or time.
    /// </summary>
    /// <exception cref="ArgumentNullException"><paramref name="year"/> is <see langword="null"/>.</exception>
    public static bool HasStoredSchedule(ServiceYearEntity year)
    {
        ArgumentNullException.ThrowIfNull(year);

        // Any one non-null column counts, even a malformed value that FromEntity would later
        // replace with a fallback.
        return year.MidweekMeetingDay is not null ||
               year.MidweekMeetingTime is not null ||
               year.WeekendMeetingDay is not null ||
               year.WeekendMeetingTime is not null ||
               year.JanuaryMidweekMeetingDay is not null ||
               year.JanuaryMidweekMeetingTime is not null ||
               year.JanuaryWeekendMeetingDay is not null ||
               year.JanuaryWeekendMeetingTime is not null;
    }

    /// <summary>
    /// Builds a schedule from a service year, failing soft for unset or malformed legacy values.
    /// </summary>
    /// <exception cref="ArgumentNullException"><paramref name="year"/> is <see langword="null"/>.</exception>
    public static MeetingSchedule FromEntity(ServiceYearEntity year)
    {
        ArgumentNullException.ThrowIfNull(year);

        // Each unset or unreadable September–December field falls back to
        // MeetingScheduleTemplate.Default on its own. A year with only a midweek day stored still
        // gets the default times and weekend day.
        MeetingScheduleTemplate fall = new(
            ParseDay(year.MidweekMeetingDay, MeetingScheduleTemplate.Default.MidweekDay),
            ParseTime(year.MidweekMeetingTime, MeetingScheduleTemplate.Default.MidweekTime),
            ParseDay(year.WeekendMeetingDay, MeetingScheduleTemplate.Default.WeekendDay),
            ParseTime(year.WeekendMeetingTime, MeetingScheduleTemplate.Default.WeekendTime));

        // January–August fields fall back to the September–December values just resolved, not to
        // Default. An unset January column therefore inherits the autumn arrangement, and a year
        // with no January columns comes out uniform.
        MeetingScheduleTemplate summer = new(
            ParseDay(year.JanuaryMidweekMeetingDay, fall.MidweekDay),
            ParseTime(year.JanuaryMidweekMeetingTime, fall.MidweekTime),
            ParseDay(year.JanuaryWeekendMeetingDay, fall.WeekendDay),
            ParseTime(year.JanuaryWeekendMeetingTime, fall.WeekendTime));

        return new MeetingSchedule(fall, summer);
    }

    /// <summary>
    /// Copies this schedule onto a service-year entity.
    /// </summary>
    /// <exception cref="ArgumentNullException"><paramref name="year"/> is <see langword="null"/>.</exception>
    public void ApplyTo(ServiceYearEntity year)
    {
        ArgumentNullException.ThrowIfNull(year);

        // All eight columns are always written, even for a uniform schedule. After this,
        // HasStoredSchedule is true for the year. Days are stored as the DayOfWeek number, Sunday
        // = 0 through Saturday = 6.
        year.MidweekMeetingDay = (int)SeptemberToDecember.MidweekDay;
        year.MidweekMeetingTime = FormatTime(SeptemberToDecember.MidweekTime);
        year.WeekendMeetingDay = (int)SeptemberToDecember.WeekendDay;
        year.WeekendMeetingTime = FormatTime(SeptemberToDecember.WeekendTime);
        year.JanuaryMidweekMeetingDay = (int)JanuaryToAugust.MidweekDay;
        year.JanuaryMidweekMeetingTime = FormatTime(JanuaryToAugust.MidweekTime);
        year.JanuaryWeekendMeetingDay = (int)JanuaryToAugust.WeekendDay;
        year.JanuaryWeekendMeetingTime = FormatTime(JanuaryToAugust.WeekendTime);
    }

    /// <summary>The schedule used before any values have been chosen.</summary>
    public static MeetingSchedule Default { get; } = Uniform(MeetingScheduleTemplate.Default);

    /// <summary>
    /// Invariant culture keeps the stored text independent of the user's locale. For example, 19:30
    /// is stored as "19:30".
    /// </summary>
    private static string FormatTime(TimeOnly time) => time.ToString(TimeFormat, CultureInfo.InvariantCulture);

    /// <summary>
    /// Null, or a number outside 0–6, yields the fallback rather than an undefined DayOfWeek.
    /// </summary>
    private static DayOfWeek ParseDay(int? stored, DayOfWeek fallback) =>
        stored is >= (int)DayOfWeek.Sunday and <= (int)DayOfWeek.Saturday
            ? (DayOfWeek)stored
            : fallback;

    /// <summary>
    /// Null, empty, or text not in exactly HH:mm form (for example "19:30:00") yields the fallback
    /// instead of throwing.
    /// </summary>
    private static TimeOnly ParseTime(string? stored, TimeOnly fallback) =>
        TimeOnly.TryParseExact(stored, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out TimeOnly value)
            ? value
            : fallback;
}
