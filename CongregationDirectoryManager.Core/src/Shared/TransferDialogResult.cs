namespace CongregationDirectoryManager.Core.Shared;

using System;

using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// Outcome of the transfer dialog (departure case): the valid-from date, the last
/// reported service month, and the typed destination.
/// </summary>
public sealed record TransferDialogResult(
    DateOnly TransferDate,
    ServiceMonthPosition LastServiceMonth,
    TransferDetails Details);
