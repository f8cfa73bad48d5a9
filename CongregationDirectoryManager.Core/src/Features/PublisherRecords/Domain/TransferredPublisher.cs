using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// One publisher a date-edit transfer moved to inactive, carrying everything the
/// S-21 transfer-of-publisher PDF needs (Slice 6.2, pinned 2026-05-30): the body's
/// date and last service month come from here, the remarks from <see cref="Details"/>,
/// and <see cref="CardYears"/> lists the PDFs to produce — one per individual service
/// year whose card exists, oldest first. An activity-set transfer produces no PDF and
/// so never appears here.
/// </summary>
public sealed record TransferredPublisher(
    string PublisherKey,
    int PublisherId,
    string DisplayName,
    DateOnly TransferDate,
    ServiceMonthPosition LastServiceMonth,
    bool WasInactive,
    TransferDetails Details,
    IReadOnlyList<int> CardYears);
