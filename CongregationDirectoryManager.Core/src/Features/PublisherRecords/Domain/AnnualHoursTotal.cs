namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>The year's hours from the twelve month values beside it.</summary>
/// <remarks>Values that are missing are skipped. When no month carries any hours the
///   sum is null, not zero.</remarks>
public static class AnnualHoursTotal
{
    public static int? Of(IEnumerable<int?> hours)
    {
        ArgumentNullException.ThrowIfNull(hours);

        // Null, not zero, until a month carries a value, so an all-blank year stays distinct from
        // a year of zeros.
        int? total = null;
        foreach (int? hour in hours)
        {
            if (hour is int value)
                total = total.GetValueOrDefault() + value;
        }

        return total;
    }
}
