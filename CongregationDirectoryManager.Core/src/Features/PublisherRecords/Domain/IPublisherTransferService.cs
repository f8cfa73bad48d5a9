/*
 * Declares the transfer life cycle keyed by publisher key: preview against a transfer date and
 * last service month, transfer, edit details, undo within the active year, return, list and delete
 * permanently.
 */
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>Moving a publisher to another congregation, its return and its undo.</summary>
public interface IPublisherTransferService
{
    TransferPreview Preview(string publisherKey, DateOnly transferDate, ServiceMonthPosition lastServiceMonth);

    void Transfer(TransferRequest request);

    void SaveDetails(string publisherKey, TransferDetails details);

    void UndoTransfer(string publisherKey, int activeYear);

    void Return(ReturnRequest request);

    IReadOnlyList<TransferredPublisher> ListTransferred();

    void DeletePermanently(string publisherKey);
}
