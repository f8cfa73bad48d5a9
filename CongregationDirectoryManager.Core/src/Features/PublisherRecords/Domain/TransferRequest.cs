using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>Request to record an outbound transfer.</summary>
public sealed record TransferRequest(
    string PublisherKey,
    DateOnly TransferDate,
    ServiceMonthPosition LastServiceMonth,
    TransferDetails Details);
