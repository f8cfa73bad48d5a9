using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>Request to record a publisher's return from a transfer.</summary>
public sealed record ReturnRequest(
    string PublisherKey,
    DateOnly ReturnDate,
    ServiceMonthPosition FirstServiceMonth,
    bool AsInactive,
    int? GroupNumber);
