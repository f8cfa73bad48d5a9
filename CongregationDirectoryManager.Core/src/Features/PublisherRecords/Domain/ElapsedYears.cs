using System.Globalization;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>How many years of <c>dd.MM.yyyy</c> — or <c>yyyy-MM-dd</c> — lie
///   between a stored date and <paramref name="today"/>, to one decimal place.</summary>
/// <remarks>The count steps once a year on the anniversary; between anniversaries it
///   climbs in tenths of the year running from the last anniversary to the next, always
///   rounded down.</remarks>
public static class ElapsedYears
{
    const int TenthsPerYear = 10;

    // A stored date may arrive in either shape.
    static readonly string[] StoredDateFormats = ["dd.MM.yyyy", "yyyy-MM-dd"];

    /// <returns>Null when the field holds nothing readable or lies ahead of
    ///   <paramref name="today"/>.</returns>
    public static decimal? Since(string? storedDate, DateOnly today)
    {
        // A null field fails the parse and returns null, like unreadable text.
        if (!DateOnly.TryParseExact(storedDate?.Trim(), StoredDateFormats, CultureInfo.InvariantCulture,
                DateTimeStyles.None, out DateOnly anniversary)
            || anniversary > today)
        {
            return null;
        }

        int years = today.Year - anniversary.Year;

        // The anniversary may not have come this year yet.
        if (anniversary.AddYears(years) > today)
            years -= 1;

        // For a 29 February date, AddYears falls back to 28 February in common years, and the year
        // spans run from there.
        DateOnly lastAnniversary = anniversary.AddYears(years);
        DateOnly nextAnniversary = anniversary.AddYears(years + 1);

        int daysInYear = nextAnniversary.DayNumber - lastAnniversary.DayNumber;   // 365, 366 across Feb 29
        int daysElapsed = today.DayNumber - lastAnniversary.DayNumber;            // 0..daysInYear-1

        // Round down to the nearest tenth, in integer arithmetic on the day count.
        int tenths = daysElapsed * TenthsPerYear / daysInYear;

        // Example: 10.03.2020 to 10.09.2024 gives 4 years plus 184 of 365 days; 1840 / 365 = 5
        // tenths, so 4.5.
        return years + (decimal)tenths / TenthsPerYear;
    }
}
