/*
 * File storage for documents keyed by integer id, with originals addressed by id plus extension
 * and thumbnails by id alone. Originals are either staged from a source path or written from a
 * stream. PruneOrphans takes the set of ids still in use and returns a count.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;

public interface IDocumentFileStore
{
    Task StageOriginalAsync(int id, string sourcePath, string extension, CancellationToken cancellationToken);

    Task WriteOriginalAsync(int id, string extension, Stream content, CancellationToken cancellationToken);

    string OriginalPath(int id, string extension);

    bool OriginalExists(int id, string extension);

    Task SaveThumbnailAsync(int id, byte[] png, CancellationToken cancellationToken);

    string ThumbnailPath(int id);

    bool ThumbnailExists(int id);

    void DeleteOriginal(int id, string extension);

    void DeleteAll(int id);

    long TotalSizeBytes();

    int PruneOrphans(IReadOnlySet<int> liveIds);
}
