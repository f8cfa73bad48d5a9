/*
 * Answers lookups of monthly supplements by publisher identity hash and service year from a
 * dictionary supplied at construction, whose keys must be built by ComposeKey. A missing key
 * yields a shared empty month map rather than null.
 */
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// Immutable view of the whole supplement table. The first key segment is
/// the publisher <b>identity hash</b>, the second the service year.
/// </summary>
public sealed class MonthlySupplementSnapshot
{
    private readonly IReadOnlyDictionary<string, IReadOnlyDictionary<ServiceMonth, MonthlySupplement>> _byKey;

    public MonthlySupplementSnapshot(
        IReadOnlyDictionary<string, IReadOnlyDictionary<ServiceMonth, MonthlySupplement>> byKey)
    {
        ArgumentNullException.ThrowIfNull(byKey);
        _byKey = byKey;
    }

    private static readonly IReadOnlyDictionary<ServiceMonth, MonthlySupplement> EmptyMonths =
        new Dictionary<ServiceMonth, MonthlySupplement>();

    public static MonthlySupplementSnapshot Empty { get; } =
        new(new Dictionary<string, IReadOnlyDictionary<ServiceMonth, MonthlySupplement>>());

    /// <summary>
    /// On a miss this returns the single shared EmptyMonths instance, so callers can always
    /// enumerate the result without a null check.
    /// </summary>
    public IReadOnlyDictionary<ServiceMonth, MonthlySupplement> Get(string identityHash, int serviceYear)
        => _byKey.TryGetValue(ComposeKey(identityHash, serviceYear), out var months)
            ? months
            : EmptyMonths;

    /// <summary>
    /// For example, hash "abc" and year 2024 give "abc|2024".
    /// </summary>
    public static string ComposeKey(string identityHash, int serviceYear)
        => $"{identityHash}|{serviceYear}";
}
