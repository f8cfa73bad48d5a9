namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// Tracks per-month supplemental reporting actions for a publisher.
/// </summary>
/// <param name="NotSubmitted">
/// True if the publisher failed to submit their service records this month
/// </param>
/// <param name="FullTimeService">
/// True if the publisher rendered full-time service (FT)
/// </param>
public readonly record struct MonthlySupplement(bool NotSubmitted, bool FullTimeService)
{
    /// <summary>
    /// True if no supplemental action was recorded this month.
    /// </summary>
    public bool IsDefault => !NotSubmitted && !FullTimeService;
}
