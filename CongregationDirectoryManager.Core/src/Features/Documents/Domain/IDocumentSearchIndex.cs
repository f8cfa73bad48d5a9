/*
 * Search index lifecycle: initialize, rebuild with percentage progress, and expose the current
 * status.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IDocumentSearchIndex
{
    Task InitializeAsync(CancellationToken cancellationToken);

    Task RebuildAsync(IProgress<int> percent, CancellationToken cancellationToken);

    SearchIndexStatus Status { get; }
}
