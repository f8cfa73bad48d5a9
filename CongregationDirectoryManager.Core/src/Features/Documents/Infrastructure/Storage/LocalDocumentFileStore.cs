/*
 * Stores document files on local disk, naming each by its document id so that every lookup, delete
 * and prune works from the id alone. Originals are written to a temporary .part file and moved
 * into place, while thumbnails are written directly. Folders are created on first write, and the
 * enumerating methods treat a missing folder as empty.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;

/// <summary>
/// Keeps each document's original as <c>originals/{id}.{ext}</c> and its first-page thumbnail as
/// <c>thumbnails/{id}.png</c> under one root folder.
/// </summary>
public sealed class LocalDocumentFileStore : IDocumentFileStore
{
    private readonly string _originals;
    private readonly string _thumbnails;

    public LocalDocumentFileStore(string rootDirectory)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(rootDirectory);
        _originals = Path.Combine(rootDirectory, "originals");
        _thumbnails = Path.Combine(rootDirectory, "thumbnails");
    }

    public async Task StageOriginalAsync(int id, string sourcePath, string extension, CancellationToken cancellationToken)
    {
        await using var source = File.OpenRead(sourcePath);
        await WriteOriginalAsync(id, extension, source, cancellationToken);
    }

    public async Task WriteOriginalAsync(int id, string extension, Stream content, CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(_originals);
        var path = OriginalPath(id, extension);
        // Written beside the target first, so a failed copy never leaves half a file under the real name.
        var temp = path + ".part";
        await using (var target = File.Create(temp))
        {
            await content.CopyToAsync(target, cancellationToken);
        }
        // With overwrite, an existing original of the same id and extension is replaced in one
        // move.
        File.Move(temp, path, overwrite: true);
    }

    public string OriginalPath(int id, string extension) =>
        Path.Combine(_originals, $"{id}.{extension.TrimStart('.').ToLowerInvariant()}");

    public bool OriginalExists(int id, string extension) => File.Exists(OriginalPath(id, extension));

    public async Task SaveThumbnailAsync(int id, byte[] png, CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(_thumbnails);
        await File.WriteAllBytesAsync(ThumbnailPath(id), png, cancellationToken);
    }

    public string ThumbnailPath(int id) => Path.Combine(_thumbnails, $"{id}.png");

    public bool ThumbnailExists(int id) => File.Exists(ThumbnailPath(id));

    public void DeleteOriginal(int id, string extension) => File.Delete(OriginalPath(id, extension));

    public void DeleteAll(int id)
    {
        // Every file named {id}.* in the originals folder is removed, so no extension is needed
        // here.
        foreach (var file in OriginalsOf(id))
        {
            File.Delete(file);
        }
        File.Delete(ThumbnailPath(id));
    }

    public long TotalSizeBytes() =>
        AllFiles().Sum(f => new FileInfo(f).Length);

    public int PruneOrphans(IReadOnlySet<int> liveIds)
    {
        var pruned = 0;
        foreach (var file in AllFiles())
        {
            var stem = Path.GetFileNameWithoutExtension(file);
            // Only files whose name without extension parses as an id missing from liveIds are
            // deleted; other names are kept, including a leftover 7.pdf.part, whose stem is 7.pdf.
            if (int.TryParse(stem, out var id) && !liveIds.Contains(id))
            {
                File.Delete(file);
                pruned++;
            }
        }
        return pruned;
    }

    private IEnumerable<string> OriginalsOf(int id) =>
        Directory.Exists(_originals) ? Directory.EnumerateFiles(_originals, $"{id}.*") : [];

    private IEnumerable<string> AllFiles() =>
        new[] { _originals, _thumbnails }.Where(Directory.Exists).SelectMany(d => Directory.EnumerateFiles(d));
}
