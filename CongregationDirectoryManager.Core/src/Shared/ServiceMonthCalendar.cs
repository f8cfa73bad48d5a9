/*
 * Converts between calendar dates and service months, where service year N runs from September N-1
 * through August N and ordinal 0 is September. DefaultReportMonth picks a default from the
 * caller's list: the previous calendar month if present, otherwise the first entry not in the
 * future, otherwise the last entry. OrdinalFor and DefaultServiceStart map a date to an ordinal
 * within a given service year.
 */
using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Shared;

public static class ServiceMonthCalendar
{
    /// <summary>
    /// January sits at ordinal 4 because ordinals count from September.
    /// </summary>
    public const int JanuaryOrdinal = 4;

    /// <param name="today">
    /// The reference date supplied by the caller.
    /// Core must never read TimeProvider.System itself.
    /// </param>
    public static ServiceMonthSelection? DefaultReportMonth(
        IReadOnlyList<ServiceMonthSelection> availableMonths,
        DateTime today)
    {
        // A null list throws; an empty list returns null.
        ArgumentNullException.ThrowIfNull(availableMonths);

        if (availableMonths.Count == 0)
        {
            return null;
        }

        // For 15 January 2025 this is December of service year 2025.
        var previousCalendarMonth = PreviousCalendarMonthSelection(today);

        foreach (var month in availableMonths)
        {
            if (month == previousCalendarMonth)
            {
                return month;
            }
        }

        // List order decides: the first entry that is not after today's month wins.
        foreach (var month in availableMonths)
        {
            if (!IsInFuture(month.Month, month.ServiceYear, today))
            {
                return month;
            }
        }

        // Reached only when every entry lies in the future.
        return availableMonths[^1];
    }

    private static ServiceMonthSelection PreviousCalendarMonthSelection(DateTime today)
    {
        // Months from September to December belong to the next service year, so their year is
        // raised by one.
        var (serviceMonth, serviceYear) = today.AddMonths(-1) switch
        {
            { Month: 9 } date => (ServiceMonth.September, date.Year + 1),
            { Month: 10 } date => (ServiceMonth.October, date.Year + 1),
            { Month: 11 } date => (ServiceMonth.November, date.Year + 1),
            { Month: 12 } date => (ServiceMonth.December, date.Year + 1),
            { Month: 1 } date => (ServiceMonth.January, date.Year),
            { Month: 2 } date => (ServiceMonth.February, date.Year),
            { Month: 3 } date => (ServiceMonth.March, date.Year),
            { Month: 4 } date => (ServiceMonth.April, date.Year),
            { Month: 5 } date => (ServiceMonth.May, date.Year),
            { Month: 6 } date => (ServiceMonth.June, date.Year),
            { Month: 7 } date => (ServiceMonth.July, date.Year),
            var date => (ServiceMonth.August, date.Year)
        };

        return new(serviceYear, serviceMonth);
    }

    public static int? OrdinalFor(DateTime date, int serviceYear)
    {
        // For service year 2025, 10 October 2024 gives 1, 10 March 2025 gives 6, and dates outside
        // September 2024 to August 2025 give null.
        return date.Month >= 9
            ? date.Year == serviceYear - 1 ? date.Month - 9 : null
            : date.Year == serviceYear ? date.Month + 3 : null;
    }

    public static int? DefaultServiceStart(DateTime today, int serviceYear)
    {
        var ordinal = OrdinalFor(today, serviceYear);
        // September (ordinal 0) yields null as well, which ServiceBounds.IsBeforeStart treats the
        // same as 0.
        return ordinal is > 0 ? ordinal : null;
    }

    public static bool IsInFuture(ServiceMonth month, int serviceYear, DateTime today)
    {
        // Enum values not listed fall back to January of the service year.
        var (calendarYear, calendarMonth) = month switch
        {
            ServiceMonth.September => (serviceYear - 1, 9),
            ServiceMonth.October => (serviceYear - 1, 10),
            ServiceMonth.November => (serviceYear - 1, 11),
            ServiceMonth.December => (serviceYear - 1, 12),
            ServiceMonth.January => (serviceYear, 1),
            ServiceMonth.February => (serviceYear, 2),
            ServiceMonth.March => (serviceYear, 3),
            ServiceMonth.April => (serviceYear, 4),
            ServiceMonth.May => (serviceYear, 5),
            ServiceMonth.June => (serviceYear, 6),
            ServiceMonth.July => (serviceYear, 7),
            ServiceMonth.August => (serviceYear, 8),
            _ => (serviceYear, 1)
        };

        // The current calendar month is not treated as the future.
        return calendarYear > today.Year
               || (calendarYear == today.Year && calendarMonth > today.Month);
    }
}
