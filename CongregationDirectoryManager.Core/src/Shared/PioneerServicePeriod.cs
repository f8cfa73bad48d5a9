/*
 * Holds the inclusive range of service-month ordinals in which a publisher pioneers. A null start
 * means ordinal 0 and a null end means 11. The clipping methods can only narrow the range, and
 * ClippedTo applies the pioneer counting bounds from ServiceBounds.
 */
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Shared;

public readonly record struct PioneerServicePeriod(int? StartOrdinal, int? EndOrdinal)
{
    public static PioneerServicePeriod FullYear => new(null, null);

    public int EffectiveStart => StartOrdinal ?? 0;

    public int EffectiveEnd => EndOrdinal ?? 11;

    public bool IsPioneerMonth(int ordinal)
        => ordinal >= EffectiveStart && ordinal <= EffectiveEnd;

    /// <summary>
    /// Only moves the start later: a lower bound of 3 on a period starting at 5 leaves it
    /// unchanged.
    /// </summary>
    public PioneerServicePeriod StartingNoEarlierThan(int? serviceStartMonth)
        => serviceStartMonth is { } lowerBound && lowerBound > EffectiveStart
            ? this with { StartOrdinal = lowerBound }
            : this;

    public PioneerServicePeriod EndingNoLaterThan(int? serviceEndMonth)
        => serviceEndMonth is { } upperBound && upperBound < EffectiveEnd
            ? this with { EndOrdinal = upperBound }
            : this;

    public PioneerServicePeriod ClippedTo(ServiceBounds bounds)
        => StartingNoEarlierThan(bounds.PioneerCountingStart)
            .EndingNoLaterThan(bounds.PioneerCountingEnd);

    /// <summary>
    /// Counts pioneer months up to and including the window's last ordinal. A period of 2 to 11
    /// with a window ending at 5 gives 4; a window ending before the start gives 0.
    /// </summary>
    public int MonthsInWindow(int windowLastOrdinal)
    {
        var lastPioneerMonth = Math.Min(EffectiveEnd, windowLastOrdinal);
        return lastPioneerMonth < EffectiveStart ? 0 : lastPioneerMonth - EffectiveStart + 1;
    }

    /// <summary>
    /// False when EndOrdinal is null, since an open end runs to the year's end.
    /// </summary>
    public bool EndsBefore(int referenceOrdinal)
        => EndOrdinal is { } end && end < referenceOrdinal;

    /// <summary>
    /// Only a period with both bounds null reads as the whole year; an explicit 0 to 11 still gets
    /// month labels.
    /// </summary>
    public string SpanLabel()
    {
        if (StartOrdinal is null && EndOrdinal is null)
        {
            return "cały rok";
        }

        var start = ServiceMonthNames.Short[ServiceMonthOrdinal.FromOrdinal(EffectiveStart)];
        var end = ServiceMonthNames.Short[ServiceMonthOrdinal.FromOrdinal(EffectiveEnd)];
        return $"{start}–{end}";
    }
}
