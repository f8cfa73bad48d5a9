namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

/// <summary>
/// Derives the empty meeting rows a service year is expected to contain, from its meeting schedule.
/// </summary>
/// <remarks>
/// <para>
/// A congregation whose Midweek and Weekend Meeting share a weekday expects <b>two</b> meetings on
/// that day. <see cref="ScaffoldedMeeting.Type"/> is what keeps the two apart.
/// </para>
/// </remarks>
public static class MeetingScheduleScaffold
{
    private const int MonthsInYear = 12;

    /// <summary>
    /// The meetings a schedule expects in one service month, in chronological order.
    /// </summary>
    /// <exception cref="ArgumentNullException"><paramref name="schedule"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="serviceMonthOrdinal"/> is not in 0–11.</exception>
    public static IReadOnlyList<ScaffoldedMeeting> ExpectedMeetings(MeetingSchedule schedule, int serviceYear, int serviceMonthOrdinal)
    {
        ArgumentNullException.ThrowIfNull(schedule);

        // For validates the ordinal before CalendarMonthOf does. Both split the year at ordinal 4.
        return ExpectedMeetings(schedule.For(serviceMonthOrdinal), serviceYear, serviceMonthOrdinal);
    }

    /// <summary>
    /// The meetings one arrangement expects in one service month, in chronological order.
    /// </summary>
    /// <remarks>
    /// An arrangement whose two weekdays coincide yields two entries on every such day: the Midweek
    /// meeting first, then the Weekend meeting.
    /// </remarks>
    /// <exception cref="ArgumentNullException"><paramref name="schedule"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="serviceMonthOrdinal"/> is not in 0–11.</exception>
    public static IReadOnlyList<ScaffoldedMeeting> ExpectedMeetings(MeetingScheduleTemplate schedule, int serviceYear, int serviceMonthOrdinal)
    {
        ArgumentNullException.ThrowIfNull(schedule);

        (int year, int month) = CalendarMonthOf(serviceYear, serviceMonthOrdinal);
        // DaysInMonth accounts for leap-year Februaries.
        int daysInMonth = DateTime.DaysInMonth(year, month);

        var meetings = new List<ScaffoldedMeeting>();

        // Walking days in ascending order is what makes the result chronological.
        for (int day = 1; day <= daysInMonth; day++)
        {
            DateTime date = new(year, month, day);

            // These are two separate checks rather than else-if, so a weekday used by both
            // meetings yields a Midweek entry followed by a Weekend entry.
            if (date.DayOfWeek == schedule.MidweekDay)
            {
                meetings.Add(new ScaffoldedMeeting(date, MeetingType.Midweek));
            }

            if (date.DayOfWeek == schedule.WeekendDay)
            {
                meetings.Add(new ScaffoldedMeeting(date, MeetingType.Weekend));
            }
        }

        // Every weekday falls 4 or 5 times in any month, so the list holds 8 to 10 entries and is
        // never empty.
        return meetings;
    }

    /// <summary>
    /// The calendar month a service month runs in.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="serviceMonthOrdinal"/> is not in 0–11.</exception>
    public static (int Year, int Month) CalendarMonthOf(int serviceYear, int serviceMonthOrdinal)
    {
        if (serviceMonthOrdinal is < 0 or >= MonthsInYear)
        {
            throw new ArgumentOutOfRangeException(
                nameof(serviceMonthOrdinal), serviceMonthOrdinal,
                "Service-month ordinal must be in 0–11.");
        }

        // The service year is named by the calendar year it ends in. For service year Y, ordinal 0
        // gives (Y − 1, 9), ordinal 3 gives (Y − 1, 12), ordinal 4 gives (Y, 1), and ordinal 11
        // gives (Y, 8).
        return serviceMonthOrdinal < 4
            ? (serviceYear - 1, serviceMonthOrdinal + 9)
            : (serviceYear, serviceMonthOrdinal - 3);
    }
}
