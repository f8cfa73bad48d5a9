using System.Globalization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;

/// <summary>
/// Miesiące chorobowe pogrupowane w półrocza roku służbowego (kolejność 0–5 i 6–11).
/// </summary>
public static class PioneerIllnessSummary
{
    /// <param name="months">
    /// Miesiące chorobowe: (ordinal, dni). Miesiące spoza 0..11 są pomijane.
    /// </param>
    /// <returns>
    /// Pusty tekst, gdy brak miesięcy. Powtórzony miesiąc liczony jest raz (pierwsze
    /// wystąpienie), np. „I półrocze: … (5d), … (5d) · II półrocze: … (4d)".
    /// </returns>
    public static string ByHalfYear(IEnumerable<(int Ordinal, int Days)> months)
    {
        // DistinctBy runs before sorting, so the first occurrence in input order wins for a
        // repeated ordinal.
        var first = months
            .Where(m => m.Ordinal >= 0 && m.Ordinal <= 11)
            .DistinctBy(m => m.Ordinal)
            .OrderBy(m => m.Ordinal)
            .ToList();
        if (first.Count == 0)
        {
            return string.Empty;
        }

        // Ordinals 0–5 form the first half and 6–11 the second.
        var firstHalf = first.Where(m => m.Ordinal < 6).Select(Label).ToList();
        var secondHalf = first.Where(m => m.Ordinal >= 6).Select(Label).ToList();

        var parts = new List<string>(2);
        // An empty half is left out entirely, so no bare heading appears.
        if (firstHalf.Count > 0)
        {
            parts.Add("I półrocze: " + string.Join(", ", firstHalf));
        }

        if (secondHalf.Count > 0)
        {
            parts.Add("II półrocze: " + string.Join(", ", secondHalf));
        }

        return string.Join(" · ", parts);
    }

    /// <summary>
    /// The invariant culture keeps the day count free of locale digit formatting.
    /// </summary>
    private static string Label((int Ordinal, int Days) month)
        => string.Format(
            CultureInfo.InvariantCulture,
            "{0} ({1}d)",
            ServiceMonthNames.Map[ServiceMonthOrdinal.FromOrdinal(month.Ordinal)],
            month.Days);
}
