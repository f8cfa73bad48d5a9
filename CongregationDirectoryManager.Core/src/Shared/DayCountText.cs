/*
 * Parses an optional day count from text, accepting blank input or plain digits up to 31.
 */
namespace CongregationDirectoryManager.Core.Shared;

public static class DayCountText
{
    public static bool TryParse(string? text, out int? value)
    {
        string normalized = (text ?? "").Trim();
        if (normalized.Length == 0)
        {
            value = null;
            return true;
        }
        // NumberStyles.None rejects signs and separators, so "-1" and "+5" fail, while " 7 "
        // passes because of the Trim above.
        if (!int.TryParse(normalized, System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out int parsed) || parsed > 31)
        {
            value = null;
            return false;
        }
        // Zero counts as no value, so "0" returns true with null.
        value = parsed > 0 ? parsed : null;
        return true;
    }
}
