/*
 * Builds Polish display text for pioneer periods given as service-month ordinals, 0 for September
 * through 11 for August. Service year N runs from September N-1 to August N. CalendarYear turns an
 * ordinal into its calendar year, MonthYearLabel pairs the month name with that year, and
 * DescribeRange and DescribeStart use it with fallback wording for null bounds.
 */
using System.Globalization;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Shared;

public static class PioneerPeriodFormatting
{
    /// <summary>
    /// Ordinals 0 to 3 (September to December) fall in the earlier calendar year.
    /// </summary>
    private const int LastOrdinalOfFirstCalendarYear = 3;

    /// <summary>
    /// With service year 2024, ordinal 2 gives 2023 and ordinal 4 gives 2024.
    /// </summary>
    public static int CalendarYear(int ordinal, int serviceYear)
        => ordinal <= LastOrdinalOfFirstCalendarYear ? serviceYear - 1 : serviceYear;

    public static string MonthYearLabel(int ordinal, int serviceYear)
    {
        var month = ServiceMonthOrdinal.FromOrdinal(ordinal);
        return $"{ServiceMonthNames.Map[month]} {CalendarYear(ordinal, serviceYear).ToString(CultureInfo.InvariantCulture)}";
    }

    /// <summary>
    /// Only one null bound is replaced by wording for the year's start or end; both null give the
    /// whole-year text.
    /// </summary>
    public static string DescribeRange(int? startOrdinal, int? endOrdinal, int serviceYear)
    {
        if (startOrdinal is null && endOrdinal is null)
        {
            return "Cały rok służbowy";
        }

        var start = startOrdinal is { } s ? MonthYearLabel(s, serviceYear) : "początek roku";
        var end = endOrdinal is { } e ? MonthYearLabel(e, serviceYear) : "koniec roku";
        return $"{start} – {end}";
    }

    public static string DescribeStart(int? startOrdinal, int serviceYear)
        => startOrdinal is { } s ? MonthYearLabel(s, serviceYear) : "Od początku roku";

    public static string WindowHint(int serviceYear)
    {
        var previousYear = (serviceYear - 1).ToString(CultureInfo.InvariantCulture);
        var serviceYearStr = serviceYear.ToString(CultureInfo.InvariantCulture);
        return $"Rok służbowy {serviceYearStr}: wrzesień {previousYear} – sierpień {serviceYearStr}. " +
               "Puste „od” = od początku roku, puste „do” = do końca roku.";
    }
}
