/*
 * Describes which service-month ordinals (0 to 11) a publisher is in service for. Start is the
 * first month, the months after End and before Resume are a gap, and the months after Removal are
 * out. IsOutside combines the three tests. MonthsInService counts the twelve ordinals, and the
 * pioneer counting bounds feed PioneerServicePeriod.ClippedTo.
 */
namespace CongregationDirectoryManager.Core.Shared;

public readonly record struct ServiceBounds(
    int? Start,
    int? End = null,
    int? Resume = null,
    int? Removal = null)
{
    public const int NoMonth = -1;

    public static ServiceBounds WholeYear => default;

    public bool IsBeforeStart(int ordinal)
        => ordinal < (Start ?? 0);

    /// <summary>
    /// With End 3 and Resume 6, months 4 and 5 are outside; without Resume, every month after End
    /// is.
    /// </summary>
    public bool IsAfterTransfer(int ordinal)
        => End is { } ended && ordinal > ended && (Resume is not { } resumed || ordinal < resumed);

    public bool IsAfterRemoval(int ordinal)
        => Removal is { } removed && ordinal > removed;

    public bool IsOutside(int ordinal)
        => IsBeforeStart(ordinal) || IsAfterTransfer(ordinal) || IsAfterRemoval(ordinal);

    /// <summary>
    /// With End 3, Resume 6 and Removal 9, months 0 to 3 and 6 to 9 count, so this gives 8.
    /// </summary>
    public int MonthsInService
    {
        get
        {
            var months = 0;
            for (var ordinal = 0; ordinal < 12; ordinal++)
            {
                if (!IsOutside(ordinal))
                {
                    months++;
                }
            }

            return months;
        }
    }

    public int? PioneerCountingStart => Resume ?? Start;

    public int? PioneerCountingEnd
    {
        get
        {
            // Once Resume is set, End no longer caps pioneer counting; otherwise the earlier of
            // End and Removal does.
            var transferEnd = Resume is null ? End : null;
            return transferEnd is { } e && Removal is { } r
                ? Math.Min(e, r)
                : transferEnd ?? Removal;
        }
    }
}
