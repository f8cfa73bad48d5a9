/*
 * Document catalogue operations, all keyed by integer document id. Besides listing, lookup by id
 * or SHA-256 hash, adding, and edits to metadata, tags, people and page text, it covers a
 * processing lifecycle: request, mark running, complete with pages and an optional mean
 * confidence, fail with an error, list pending ids and reset running items to pending. It also has
 * Delete, Restore and DeletePermanently, per-link counts, link-target lookups and loading for
 * indexing.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IDocumentService
{
    IReadOnlyList<Document> List(DocumentListQuery query);

    Document? Get(int id);

    Task<Document> AddAsync(NewDocument request, CancellationToken cancellationToken);

    void UpdateMetadata(int id, DocumentMetadataUpdate update);

    void SetTags(int id, IReadOnlyList<string> tagNames);

    void SetPeople(int id, IReadOnlyList<LinkTarget> people);

    void SetPageText(int id, int pageNumber, string text);

    void RequestProcessing(int id, bool forceOcr);

    void MarkRunning(int id);

    void CompleteProcessing(int id, IReadOnlyList<ProcessedPage> pages, int? meanConfidence);

    void FailProcessing(int id, string error);

    IReadOnlyList<int> ListPendingIds();

    int ResetRunningToPending();

    void Delete(int id);

    void Restore(int id);

    void DeletePermanently(int id);

    Document? FindBySha256(string sha256);

    int CountDeleted();

    int CountForPublisher(int publisherId);

    int CountForOutsider(int outsiderId);

    int CountForFacility(int facilityId);

    IReadOnlyList<LinkTarget> ListFacilityTargets();

    int CountForPublisherKey(string identityHash);

    LinkTarget? FindPublisherTarget(string identityHash);

    IReadOnlyList<LinkTarget> ListLinkTargets(int serviceYear);

    IReadOnlyList<IndexableDocument> LoadForIndexing(IReadOnlyList<int> ids);

    IReadOnlyList<int> ListAllIndexableIds();

    long StoreSizeBytes();
}
