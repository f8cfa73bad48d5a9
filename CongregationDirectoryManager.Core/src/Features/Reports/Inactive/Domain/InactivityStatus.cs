namespace CongregationDirectoryManager.Core.Features.Reports.Inactive.Domain;

/// <summary>
/// A publisher's inactivity under the threshold: whether the trailing run of months without a
/// report reaches it, and how long that run is.
/// </summary>
public sealed record InactivityStatus(bool IsInactiveCandidate, int Streak)
{
    public static InactivityStatus Active { get; } = new(false, 0);
}
