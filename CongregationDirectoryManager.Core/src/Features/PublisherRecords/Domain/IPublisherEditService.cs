namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>The publisher life-cycle edits: add, add a year's card, move to inactive, reactivate.</summary>
public interface IPublisherEditService
{
    AddPublisherResult AddPublisher(AddPublisherRequest request);

    /// <summary>Adds the year's card; false when it is already there.</summary>
    bool AddYearCard(string publisherKey, int year);

    void MoveToInactive(string publisherKey);

    ReactivateResult ReactivatePublisher(string publisherKey, int? targetGroupNumber, int activeYear);
}
