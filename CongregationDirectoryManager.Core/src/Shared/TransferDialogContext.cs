using System;

using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// What the transfer dialog needs to render its live preview: the publisher's name,
/// the clock (report date defaults to today), a resolver invoked on every change,
/// and the starting input. The UI layer supplies Today and Preview.
/// </summary>
public sealed record TransferDialogContext(
    string DisplayName,
    DateOnly Today,
    Func<DateOnly, ServiceMonthPosition, TransferPreview> Preview,
    TransferDialogResult? Initial);
