/*
 * Adds a document to the search index, or removes it, by id with cancellation.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IDocumentIndexer
{
    Task IndexAsync(int documentId, CancellationToken cancellationToken);

    Task RemoveAsync(int documentId, CancellationToken cancellationToken);
}
