/*
 * Builds service-group labels as the prefix plus a number, and reads that number back from a
 * label.
 */
using System.Globalization;

namespace CongregationDirectoryManager.Core.Shared;

/// <summary>Canonical service-group label scheme.</summary>
public static class ServiceGroupNaming
{
    public const string LabelPrefix = "Grupa ";
    public const string RootLabel = "(root)";

    public static string Label(int number) => $"{LabelPrefix}{number.ToString(CultureInfo.InvariantCulture)}";

    /// <summary>
    /// Needs the exact case-sensitive prefix and digits only: "Grupa 7" gives 7, while "Grupa -7"
    /// or "Grupa 7 " fails with number left at 0.
    /// </summary>
    public static bool TryParseNumber(string label, out int number)
    {
        number = 0;
        return !string.IsNullOrEmpty(label)
            && label.StartsWith(LabelPrefix, StringComparison.Ordinal)
            && int.TryParse(
                label[LabelPrefix.Length..],
                NumberStyles.None,
                CultureInfo.InvariantCulture,
                out number);
    }
}
