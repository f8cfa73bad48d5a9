/*
 * Defines the service-year calendar used across the code: September opens the year, August closes
 * it, and a year is named by the calendar year in which it ends. Polish month names and
 * abbreviations are keyed by ServiceMonth, ServiceMonthOrdinal converts each month to its index in
 * ServiceMonthNames.All and back, ServiceMonthPosition pairs a service year with that index for
 * stepping and ordering, and ServiceYearParsing reads year labels into the same end-year number.
 */
using System.Collections.Frozen;
using System.Globalization;

using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Shared;

public static class ServiceMonthNames
{
    public static readonly FrozenDictionary<ServiceMonth, string> Map = new Dictionary<ServiceMonth, string>
    {
        [ServiceMonth.September]   = "Wrzesień",
        [ServiceMonth.October]     = "Październik",
        [ServiceMonth.November]    = "Listopad",
        [ServiceMonth.December]    = "Grudzień",
        [ServiceMonth.January]     = "Styczeń",
        [ServiceMonth.February]    = "Luty",
        [ServiceMonth.March]       = "Marzec",
        [ServiceMonth.April]       = "Kwiecień",
        [ServiceMonth.May]         = "Maj",
        [ServiceMonth.June]        = "Czerwiec",
        [ServiceMonth.July]        = "Lipiec",
        [ServiceMonth.August]      = "Sierpień",
    }.ToFrozenDictionary();

    public static readonly FrozenDictionary<ServiceMonth, string> Short = new Dictionary<ServiceMonth, string>
    {
        [ServiceMonth.September]   = "wrz",
        [ServiceMonth.October]     = "paź",
        [ServiceMonth.November]    = "lis",
        [ServiceMonth.December]    = "gru",
        [ServiceMonth.January]     = "sty",
        [ServiceMonth.February]    = "lut",
        [ServiceMonth.March]       = "mar",
        [ServiceMonth.April]       = "kwi",
        [ServiceMonth.May]         = "maj",
        [ServiceMonth.June]        = "cze",
        [ServiceMonth.July]        = "lip",
        [ServiceMonth.August]      = "sie",
    }.ToFrozenDictionary();

    /// <summary>Service-year order: September (0) … August (11).</summary>
    public static readonly ServiceMonth[] All = Enum.GetValues<ServiceMonth>();
}

/// <summary>
/// Maps a service month to its ordinal (0–11) within the service year
/// and back. Compensates for JwPdfManagement.ServiceMonth enum values not
/// being 0-indexed. O(1) lookup dictionary built from ServiceMonthNames.All.
/// </summary>
public static class ServiceMonthOrdinal
{
    private static FrozenDictionary<ServiceMonth, int> BuildToOrdinal()
    {
        var all = ServiceMonthNames.All;
        var d = new Dictionary<ServiceMonth, int>(all.Length);
        // The ordinal is simply the month's index in All, and Enum.GetValues returns values sorted
        // by underlying value, so the enum's numeric values decide the service-year order.
        for (var i = 0; i < all.Length; i++) d[all[i]] = i;
        return d.ToFrozenDictionary();
    }

    private static readonly FrozenDictionary<ServiceMonth, int> ToOrdinalMap = BuildToOrdinal();
    private static readonly ServiceMonth[] FromOrdinalMap = ServiceMonthNames.All;

    /// <summary>
    /// A value outside the defined enum members, such as a cast integer, is not a key and makes the
    /// indexer throw KeyNotFoundException.
    /// </summary>
    public static int ToOrdinal(ServiceMonth month) => ToOrdinalMap[month];

    public static ServiceMonth FromOrdinal(int ordinal)
    {
        // Valid ordinals run from 0 to All.Length - 1; anything outside throws instead of
        // returning a default month.
        if (ordinal < 0 || ordinal >= FromOrdinalMap.Length)
            throw new ArgumentOutOfRangeException(nameof(ordinal), ordinal, "Service-month ordinal must be in the range 0–11.");
        return FromOrdinalMap[ordinal];
    }
}

/// <summary>
/// Shared abstraction over a specific month within a congregation's service
/// year. <see cref="ServiceYear"/> is the calendar year in which the service
/// year ends — October 2025 and March 2026 both have
/// <c>ServiceYear == 2026</c> because they live in service year 2025/2026.
/// <see cref="Ordinal"/> is the 0..11 index: 0 = September, 1 = October, … 11 = August.
/// </summary>
public readonly record struct ServiceMonthPosition(int ServiceYear, int Ordinal) : IComparable<ServiceMonthPosition>
{
    /// <summary>
    /// Shifts calendar months into service-year ordinals: March 2026 gives month 3 + 3 = 6 in year
    /// 2026, and October 2025 gives 10 - 9 = 1 in year 2025 + 1 = 2026.
    /// </summary>
    public static ServiceMonthPosition Of(DateOnly date)
        => date.Month is >= 1 and <= 8
            ? new ServiceMonthPosition(date.Year, date.Month + 3)      // Jan..Aug  →  ordinals 4..11
            : new ServiceMonthPosition(date.Year + 1, date.Month - 9); // Sep..Dec  →  ordinals 0..3

    /// <summary>
    /// Crossing the start of a year wraps to August of the previous one, e.g. 2026/0 becomes
    /// 2025/11.
    /// </summary>
    public ServiceMonthPosition Previous
        => Ordinal != 0
            ? this with { Ordinal = Ordinal - 1 }
            : new ServiceMonthPosition(ServiceYear - 1, 11);

    /// <summary>
    /// Mirror of Previous: 2026/11 steps to 2027/0.
    /// </summary>
    public ServiceMonthPosition Next
        => Ordinal != 11
            ? this with { Ordinal = Ordinal + 1 }
            : new ServiceMonthPosition(ServiceYear + 1, 0);

    public override string ToString()
        => string.Create(CultureInfo.InvariantCulture,
            $"{ServiceYear}/{Ordinal}");

    /// <summary>
    /// Orders by service year first, then by ordinal, so 2025/11 sorts before 2026/0, matching
    /// chronological order.
    /// </summary>
    public int CompareTo(ServiceMonthPosition other)
        => ServiceYear == other.ServiceYear
            ? Ordinal.CompareTo(other.Ordinal)
            : ServiceYear.CompareTo(other.ServiceYear);

    public static bool operator <(ServiceMonthPosition left, ServiceMonthPosition right) => left.CompareTo(right) < 0;
    public static bool operator >(ServiceMonthPosition left, ServiceMonthPosition right) => left.CompareTo(right) > 0;
    public static bool operator <=(ServiceMonthPosition left, ServiceMonthPosition right) => left.CompareTo(right) <= 0;
    public static bool operator >=(ServiceMonthPosition left, ServiceMonthPosition right) => left.CompareTo(right) >= 0;
}

/// <summary>
/// Parses service-year labels such as "2026", "2025/2026", "2025-26" or
/// "2025–26". A span yields the calendar year in which it ends.
/// </summary>
public static class ServiceYearParsing
{
    private static readonly char[] SpanSeparators = ['/', '-', '–'];

    /// <summary>
    /// Returns false with serviceYear 0 for null, blank or malformed input. A label containing a
    /// separator is treated as a span; otherwise it must be a single four-digit year, e.g. "2026"
    /// gives 2026 while "26" fails.
    /// </summary>
    public static bool TryParseServiceYear(string? raw, out int serviceYear)
    {
        serviceYear = 0;
        var trimmed = raw?.Trim();
        if (string.IsNullOrEmpty(trimmed)) return false;

        // Splits at the first separator only, so "2025/20/26" leaves an end token of "20/26",
        // which is neither two nor four characters and is rejected.
        var separatorIndex = trimmed.IndexOfAny(SpanSeparators);
        if (separatorIndex >= 0)
            return TryParseSpan(trimmed[..separatorIndex], trimmed[(separatorIndex + 1)..], out serviceYear);

        return TryParseSingleYear(trimmed, out serviceYear);
    }

    private static bool TryParseSingleYear(string token, out int serviceYear)
    {
        if (TryParseYearToken(token, 4, out var year))
        {
            serviceYear = year;
            return true;
        }
        serviceYear = 0;
        return false;
    }

    private static bool TryParseSpan(string startToken, string endToken, out int serviceYear)
    {
        serviceYear = 0;
        if (!TryParseYearToken(startToken, 4, out var startYear)) return false;

        var end = endToken.Trim();
        // A full end year must follow the start directly: "2025/2026" gives 2026, "2025/2027"
        // fails.
        if (end.Length == 4)
        {
            if (!TryParseYearToken(end, 4, out var endYear)) return false;
            if (endYear != startYear + 1) return false;
            serviceYear = endYear;
            return true;
        }

        // A two-digit end such as "2025-26" yields start year + 1, here 2026.
        if (end.Length == 2)
        {
            if (!IsAllAsciiDigits(end)) return false;
            serviceYear = startYear + 1;
            return true;
        }

        return false;
    }

    private static bool TryParseYearToken(string token, int digits, out int year)
    {
        year = 0;
        var trimmed = token.Trim();
        // The length and ASCII-digit checks reject signs, spaces and non-ASCII digits before
        // parsing, and NumberStyles.None also refuses any sign or surrounding whitespace.
        if (trimmed.Length != digits || !IsAllAsciiDigits(trimmed)) return false;
        return int.TryParse(trimmed, NumberStyles.None, CultureInfo.InvariantCulture, out year);
    }

    private static bool IsAllAsciiDigits(string token)
    {
        foreach (var ch in token)
        {
            if (ch is < '0' or > '9') return false;
        }
        // An empty token counts as not-digits, so an empty end part never passes.
        return token.Length > 0;
    }
}
