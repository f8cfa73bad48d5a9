namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>A regular pioneer's hours so far against the goal for the months gone by.</summary>
public enum CoVisitPioneerPace
{
    /// <summary>At or above the goal so far.</summary>
    OnTrack,

    /// <summary>Below it, but by less than a tenth.</summary>
    BelowAverage,

    /// <summary>A tenth or more below it.</summary>
    BelowThreshold,
}
