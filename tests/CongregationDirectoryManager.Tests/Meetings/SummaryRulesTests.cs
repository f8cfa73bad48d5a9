/*
 * Tests the attendance rules that need no user interface. The year summary calculator and the
 * meeting scaffold are run on in-memory entities and schedules. One database test checks where a
 * meeting held on a different day is placed. In all cases the service year begins in September of
 * the previous calendar year.
 */
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;
using Xunit;

namespace CongregationDirectoryManager.Tests.Meetings;

public sealed class SummaryRulesTests
{
    /// <summary>
    /// All dates fall in 2024 and the online count is left at its default.
    /// </summary>
    private static MeetingAttendanceEntity Row(int month, int day, MeetingType type, int onSite, bool cancelled = false) =>
        new() { MeetingDate = new DateTime(2024, month, day), MeetingType = type, OnSiteCount = onSite, IsCancelled = cancelled };

    /// <summary>
    /// The ordinal counts months from the start of the service year, so 0 is September and 1 is
    /// October.
    /// </summary>
    private static MonthlyAttendanceOverrideEntity Override(int ordinal, MeetingType type, int meetings, int total) =>
        new() { ServiceMonth = ordinal, MeetingType = type, NumberOfMeetings = meetings, TotalAttendance = total };

    [Fact]
    public void Rows_win_over_overrides_cancelled_and_foreign_dates_add_nothing_and_blank_months_keep_the_average()
    {
        var summary = MeetingAttendanceSummaryCalculator.BuildYearSummary(2025,
            [
                Row(9, 4, MeetingType.Midweek, 50),
                Row(9, 11, MeetingType.Midweek, 51),
                Row(9, 18, MeetingType.Midweek, 99, cancelled: true),
                Row(8, 28, MeetingType.Midweek, 500), // August 2024 lies in service year 2024
            ],
            [
                Override(0, MeetingType.Midweek, 9, 900), // ignored: September has rows
                Override(1, MeetingType.Midweek, 4, 250),
                Override(12, MeetingType.Midweek, 1, 1),  // out of range, dropped
            ]);

        // September counts only its two active rows: 50 + 51 = 101, all on site, averaging 50.5
        // and rounded to 51. The cancelled row and the August row add nothing.
        Assert.Equal(new MeetingTypeSummary(2, 101, 101, 0, 51, true), summary.Months[0].Midweek);
        // October has no rows, so the override is used; it carries no on-site or online split, and
        // 250 / 4 = 62.5 rounds to 63.
        Assert.Equal(new MeetingTypeSummary(4, 250, null, null, 63, true), summary.Months[1].Midweek);
        // November has neither rows nor an override, so it gets the shared Blank instance.
        Assert.Same(MeetingTypeSummary.Blank, summary.Months[2].Midweek);
        // Totals: 2 + 4 = 6 meetings and 101 + 250 = 351, giving 58.5, rounded to 59; the
        // out-of-range ordinal 12 adds nothing.
        Assert.Equal(new MeetingTypeSummary(6, 351, null, null, 59, true), summary.MidweekTotals);
        Assert.False(summary.WeekendTotals.HasData);
    }

    [Fact]
    public void Scaffold_puts_a_shared_weekday_twice_and_splits_the_year_at_january()
    {
        // From September to December both meetings fall on Sunday, at 10:00 and 12:00;
        // January–August uses the default template.
        var sameDay = new MeetingScheduleTemplate(DayOfWeek.Sunday, new(10, 0), DayOfWeek.Sunday, new(12, 0));
        var schedule = new MeetingSchedule(sameDay, MeetingScheduleTemplate.Default);

        var september = MeetingScheduleScaffold.ExpectedMeetings(schedule, 2025, 0);
        var january = MeetingScheduleScaffold.ExpectedMeetings(schedule, 2025, 4);

        Assert.Equal(10, september.Count); // five Sundays in September 2024, two meetings each
        // On the shared day the midweek meeting comes before the weekend one.
        Assert.Equal([MeetingType.Midweek, MeetingType.Weekend], september.Take(2).Select(m => m.MeetingType));
        Assert.All(september, m => Assert.Equal(new DateTime(2024, 9, 1).Month, m.Date.Month));
        // In January the default template applies, and its midweek day is Wednesday.
        Assert.All(january.Where(m => m.MeetingType == MeetingType.Midweek), m => Assert.Equal(DayOfWeek.Wednesday, m.Date.DayOfWeek));
        // Ordinal 11 of service year 2025 is August of calendar year 2025.
        Assert.Equal((2025, 8), MeetingScheduleScaffold.CalendarMonthOf(2025, 11));
    }

    [Fact]
    public async Task A_meeting_held_on_another_day_takes_the_nearest_scheduled_slot()
    {
        using var db = new TempDatabase(2025);
        // No schedule is saved, so the default template with Wednesday midweek meetings applies.
        var service = new EfMeetingAttendanceService(db.Factory, new EfMeetingScheduleService(db.Factory));
        // Wednesday 4 September moved to Tuesday 3 September.
        await service.UpsertMeetingAsync(new MeetingEditData(2025, new DateTime(2024, 9, 3), MeetingType.Midweek, 44, 0, false));

        var midweek = service.GetMonthMeetings(2025, 0).Where(m => m.MeetingType == MeetingType.Midweek).ToList();

        // The Tuesday meeting takes the nearest slot, the 4th, and the remaining Wednesdays (11,
        // 18 and 25) stay as scaffolded.
        Assert.Equal([3, 11, 18, 25], midweek.Select(m => m.MeetingDate.Day));
        Assert.True(midweek[0].IsRecorded);
        // A single meeting row does not make the month a monthly-totals month.
        Assert.False(service.IsMonthManual(2025, 0));
    }
}
