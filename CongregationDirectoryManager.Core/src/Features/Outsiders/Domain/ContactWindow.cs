using System;
using System.Collections.Generic;
using System.Linq;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Domain;

/// <summary>
/// The default 30.4 / 31.8 contact-window deadlines and the shared-deadline
/// rule: <c>Potvrdenie 1</c> is due 30 April (Obdobie 1's default),
/// <c>Potvrdenie 2</c> is due 31 August (Obdobie 2's).
/// </summary>
public static class ContactWindow
{
    /// <summary>
    /// DefaultDeadline and OutsiderRow.PeriodOf test only for Period2, so any other period value,
    /// such as 0 or 3, behaves as Period1.
    /// </summary>
    public const int Period1 = 1;
    public const int Period2 = 2;

    /// <summary>
    /// The default deadline for <paramref name="period"/> in the given
    /// service year: <b>31.8</b> for <see cref="Period2"/>, <b>30.4</b> for
    /// anything else.
    /// </summary>
    public static DateOnly DefaultDeadline(int serviceYear, int period) =>
        period == Period2 ? new DateOnly(serviceYear, 8, 31) : new DateOnly(serviceYear, 4, 30);

    /// <summary>
    /// The shared deadline for the given rows and period: the unique
    /// non-<c>NULL</c> deadline when every row with a deadline agrees;
    /// otherwise <see cref="DefaultDeadline"/>.
    /// </summary>
    public static DateOnly SharedDeadline(
        IEnumerable<OutsiderRow> rows, int serviceYear, int period) =>
        rows.Select(r => r.PeriodOf(period)).Where(p => p.Deadline is not null)
            .Select(p => p.Deadline!.Value).Distinct().ToList() is [var unique]
            ? unique
            : DefaultDeadline(serviceYear, period);

    /// <summary>
    /// Maps today's date to the active contact period:
    /// months 5–8 ⇒ Obdobie 2; month 9 through month 4 ⇒ Obdobie 1
    /// (from September on, of the next service year).
    /// </summary>
    public static (int ServiceYear, int Period) Current(DateOnly today)
    {
        var m = today.Month;
        // May through August is Period2 of the calendar year itself: month 6 of year Y gives (Y,
        // 2).
        if (m is >= 5 and <= 8) return (today.Year, Period2);
        // September to December already count toward next year's Period1: month 10 of Y gives
        // (Y+1, 1), while month 3 gives (Y, 1).
        return (m >= 9 ? today.Year + 1 : today.Year, Period1);
    }
}
