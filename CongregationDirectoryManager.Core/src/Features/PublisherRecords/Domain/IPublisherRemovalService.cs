/*
 * Declares three calls keyed by publisher key, service year and an optional removal month: preview
 * a removal, carry it out, or change its month.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>Removes publishers as a reversible archive.</summary>
public interface IPublisherRemovalService
{
    RemovalPreview Preview(string publisherKey, int serviceYear, int? removalMonth);

    void Remove(string publisherKey, int serviceYear, int? removalMonth);

    void SetRemovalMonth(string publisherKey, int serviceYear, int? removalMonth);
}
