using System.Collections.Frozen;

namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// Formats raw Polish phone numbers into the canonical <c>XXX XXX XXX</c> or
/// <c>XX XXX XX XX</c> form, prefixed with <c>+48 </c> when the input carried
/// a country code.
///
/// Conservative: any input that does not decompose into exactly the expected
/// digit count is returned trimmed and otherwise unchanged, so we never
/// silently corrupt or invent a number.
/// </summary>
public static partial class PhoneNumberFormatting
{
    /// <summary>
    /// A nine-digit number whose first two digits are in this set gets the XX XXX XX XX grouping.
    /// Any other number gets XXX XXX XXX.
    /// </summary>
    private static readonly FrozenSet<int> GeographicAreaCodes = FrozenSet.ToFrozenSet(
    [
        12, 13, 14, 15, 16, 17, 18,
        22, 23, 24, 25, 29,
        32, 33, 34,
        41, 42, 43, 44, 46, 48,
        52, 54, 55, 56, 58, 59,
        61, 62, 63, 65, 67, 68,
        71, 74, 75, 76, 77,
        81, 82, 83, 84, 85, 86, 87, 89,
        91, 94, 95,
    ]);

    public static string Normalize(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
        {
            return "";
        }

        var trimmed = raw.Trim();
        var hasExplicitPlus = trimmed.StartsWith('+');
        var stripped = StripSeparators(hasExplicitPlus ? trimmed.AsSpan(1) : trimmed.AsSpan());

        // A null result from stripping leaves the input as typed, apart from trimming.
        if (stripped is null)
        {
            return trimmed;
        }

        string digits;
        bool hasCountryCode;

        if (hasExplicitPlus)
        {
            // An explicit plus followed by another country code is not a Polish number, so it is
            // returned unchanged.
            if (!stripped.StartsWith("48", StringComparison.Ordinal))
            {
                return trimmed;
            }
            hasCountryCode = true;
            digits = stripped[2..];
        }
        else if (stripped.StartsWith("0048", StringComparison.Ordinal))
        {
            hasCountryCode = true;
            digits = stripped[4..];
        }
        else if (stripped.Length == 11 && stripped.StartsWith("48", StringComparison.Ordinal))
        {
            hasCountryCode = true;
            digits = stripped[2..];
        }
        else
        {
            hasCountryCode = false;
            digits = stripped;
        }

        // Anything other than nine national digits is returned unchanged instead of being guessed
        // at.
        if (digits.Length != 9)
        {
            return trimmed;
        }

        // For example, 601234567 gives 60, which is not in the set, so the result is "601 234
        // 567".
        var twoDigitPrefix = (digits[0] - '0') * 10 + (digits[1] - '0');
        var formatted = GeographicAreaCodes.Contains(twoDigitPrefix)
            ? $"{digits[..2]} {digits[2..5]} {digits[5..7]} {digits[7..]}"
            : $"{digits[..3]} {digits[3..6]} {digits[6..]}";

        return hasCountryCode
            ? "+48 " + formatted
            : formatted;
    }

    /// <summary>
    /// The digits of <paramref name="value"/> with spaces, dashes, dots, slashes and parentheses
    /// dropped; null when it holds any other character, such as a letter.
    /// </summary>
    private static string? StripSeparators(ReadOnlySpan<char> value)
    {
        var digits = new System.Text.StringBuilder(value.Length);
        foreach (var c in value)
        {
            if (char.IsAsciiDigit(c))
                digits.Append(c);
            else if (!char.IsWhiteSpace(c) && c is not ('-' or '.' or '/' or '(' or ')'))
                return null;
        }
        return digits.ToString();
    }
}
