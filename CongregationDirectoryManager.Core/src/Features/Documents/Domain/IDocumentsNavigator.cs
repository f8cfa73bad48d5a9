/*
 * Opens documents for a publisher, outsider or facility by id and display name, or starts adding
 * one for a facility or publisher.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IDocumentsNavigator
{
    void OpenForPublisher(int publisherId, string displayName);

    void OpenForOutsider(int outsiderId, string displayName);

    void OpenForFacility(int facilityId, string displayName);

    void AddDocumentForFacility(int facilityId, string displayName);

    void AddDocumentForPublisher(int publisherId, string displayName);
}
