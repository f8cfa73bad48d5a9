using CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

/// <summary>
/// Pure calculator for the yearly attendance summary: it rolls individual
/// <see cref="MeetingAttendanceEntity"/> rows and entered
/// <see cref="MonthlyAttendanceOverrideEntity"/> figures for one service year
/// into the 12-month × 2-type summary (monthly blocks, the category totals,
/// and the grand-total average). Takes plain data and returns a
/// <see cref="MeetingYearSummary"/>, so it is unit-testable without persistence.
/// </summary>
public static class MeetingAttendanceSummaryCalculator
{
    private const int MonthsInYear = 12;

    /// <summary>
    /// A struct, so each array slot is updated in place through a ref.
    /// </summary>
    private struct MonthAccumulator
    {
        public int Meetings;
        public int OnSite;
        public int Online;
    }

    /// <summary>
    /// Builds the year summary from the year's attendance rows and manual monthly
    /// overrides. Rows count per service month by date (ServiceMonthCalendar);
    /// cancelled meetings are skipped. Overrides apply where a month carries no rows
    /// of that type; the three states per block follow from which sources a month
    /// carries: numeric (rows), override-only, and blank (neither).
    /// </summary>
    public static MeetingYearSummary BuildYearSummary(
        int year,
        IReadOnlyList<MeetingAttendanceEntity> meetings,
        IReadOnlyList<MonthlyAttendanceOverrideEntity> overrides)
    {
        ArgumentNullException.ThrowIfNull(meetings);
        ArgumentNullException.ThrowIfNull(overrides);

        var midweek = new MonthAccumulator[MonthsInYear];
        var weekend = new MonthAccumulator[MonthsInYear];
        foreach (var meeting in meetings)
        {
            // Dates outside the year's twelve service months, and cancelled meetings, add nothing.
            if (ServiceMonthCalendar.OrdinalFor(meeting.MeetingDate, year) is not { } ordinal
                || meeting.IsCancelled)
            {
                continue;
            }

            var rows = AccumulatorFor(midweek, weekend, meeting.MeetingType);
            // Taken by ref so the increments land in the array slot, not a copy.
            ref var rowMonth = ref rows[ordinal];
            rowMonth.Meetings++;
            rowMonth.OnSite += meeting.OnSiteCount;
            rowMonth.Online += meeting.OnlineCount;
        }

        var midweekOverrides = new MonthlyAttendanceOverrideEntity?[MonthsInYear];
        var weekendOverrides = new MonthlyAttendanceOverrideEntity?[MonthsInYear];
        foreach (var ov in overrides)
        {
            var month = ov.ServiceMonth;
            // Out-of-range months are dropped rather than throwing on the array index.
            if (month is < 0 or >= MonthsInYear)
            {
                continue;
            }

            // A later override for the same slot replaces an earlier one.
            OverrideArrayFor(midweekOverrides, weekendOverrides, ov.MeetingType)[ov.ServiceMonth] = ov;
        }

        var months = new List<MeetingMonthSummary>(MonthsInYear);
        var totalMidweek = default(MonthAccumulator);
        var totalWeekend = default(MonthAccumulator);
        for (var row = 0; row < MonthsInYear; row++)
        {
            var midweekSummary = Resolve(midweek[row], midweekOverrides[row]);
            var weekendSummary = Resolve(weekend[row], weekendOverrides[row]);
            months.Add(new MeetingMonthSummary(row, midweekSummary, weekendSummary));
            // Totals are summed from the resolved month blocks, so override months count too.
            Accumulate(ref totalMidweek, midweekSummary);
            Accumulate(ref totalWeekend, weekendSummary);
        }

        return new MeetingYearSummary(
            year,
            months,
            BuildSummary(totalMidweek.Meetings, totalMidweek.OnSite, totalMidweek.Online, splitKnown: false),
            BuildSummary(totalWeekend.Meetings, totalWeekend.OnSite, totalWeekend.Online, splitKnown: false));
    }

    /// <summary>
    /// Builds a category summary (see MeetingTypeSummary) from a meeting count and
    /// total attendance. Average = round(total / meetings, AwayFromZero) of that
    /// category; a zero-count category is blank. splitKnown flags whether the
    /// total carries an Online/On-Site split.
    /// </summary>
    public static MeetingTypeSummary BuildSummary(int meetings, int onSite, int online, bool splitKnown)
    {
        // Zero or negative meetings give a blank block, which also avoids dividing by zero.
        if (meetings <= 0)
        {
            return MeetingTypeSummary.Blank;
        }

        var total = onSite + online;
        // For example, 125 attendance over 2 meetings is 62.5, which rounds to 63.
        var average = (int)Math.Round((double)total / meetings, MidpointRounding.AwayFromZero);
        return new MeetingTypeSummary(
            meetings,
            total,
            splitKnown ? onSite : null,
            splitKnown ? online : null,
            average,
            HasData: true);
    }

    // One month-block's three-state semantics: numeric wins when the month carries
    // rows; an override supplies the values otherwise; else the block is blank.
    private static MeetingTypeSummary Resolve(MonthAccumulator rows, MonthlyAttendanceOverrideEntity? ov)
    {
        // Recorded meetings take precedence; an override for the same month and type is ignored.
        if (rows.Meetings > 0)
        {
            return BuildSummary(rows.Meetings, rows.OnSite, rows.Online, splitKnown: true);
        }
        if (ov is not null)
        {
            // An override's total is passed as on-site with zero online, so the total stays right
            // while the split is reported as unknown.
            return BuildSummary(ov.NumberOfMeetings, ov.TotalAttendance, 0, splitKnown: false);
        }
        return MeetingTypeSummary.Blank;
    }

    private static void Accumulate(ref MonthAccumulator total, MeetingTypeSummary monthSummary)
    {
        // Blank months add neither meetings nor attendance, so they do not lower the average.
        if (!monthSummary.HasData)
        {
            return;
        }

        total.Meetings += monthSummary.NumberOfMeetings;
        // The whole month total goes into OnSite; the year summary adds OnSite and Online, so the
        // year total still comes out right.
        total.OnSite += monthSummary.TotalAttendance;
    }

    private static MonthAccumulator[] AccumulatorFor(
        MonthAccumulator[] midweek, MonthAccumulator[] weekend, MeetingType type)
        => type == MeetingType.Midweek ? midweek : weekend;

    private static MonthlyAttendanceOverrideEntity?[] OverrideArrayFor(
        MonthlyAttendanceOverrideEntity?[] midweek,
        MonthlyAttendanceOverrideEntity?[] weekend,
        MeetingType type)
        => type == MeetingType.Midweek ? midweek : weekend;
}
