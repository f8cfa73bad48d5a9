using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using SkiaSharp;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Imaging;

/// <summary>
/// Renders a document's pages from its stored original (PDF or image): sizes for placeholder sizing and
/// page bitmaps by width, with a cached-thumbnail fast path for the first (tab) page. Image inputs decode
/// directly via Skia; everything that touches a file runs on a background thread so the UI stays
/// responsive, and every failure degrades to a null/empty result rather than throwing.
/// </summary>
public sealed class DocumentPageRenderer : IDocumentPageRenderer
{
    private const int StoredThumbnailMaxWidth = 240;

    /// <summary>
    /// 72 viewer points per 96-DPI image pixel — the assumption that makes a scanned image's displayed
    /// page size match its pixel dimensions.
    /// </summary>
    private const double PointsPerImagePixel = 0.75;

    private readonly IPdfRasterizer _rasterizer;
    private readonly IThumbnailer _thumbnailer;
    private readonly IDocumentFileStore _fileStore;

    public DocumentPageRenderer(IPdfRasterizer rasterizer, IThumbnailer thumbnailer, IDocumentFileStore fileStore)
    {
        ArgumentNullException.ThrowIfNull(rasterizer);
        ArgumentNullException.ThrowIfNull(thumbnailer);
        ArgumentNullException.ThrowIfNull(fileStore);
        _rasterizer = rasterizer;
        _thumbnailer = thumbnailer;
        _fileStore = fileStore;
    }

    public async Task<IReadOnlyList<DocumentPageSize>> GetPageSizesAsync(
        Document document,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(document);
        if (!IsRenderable(document))
        {
            return [];
        }

        var path = _fileStore.OriginalPath(document.Id, document.Extension);
        try
        {
            // Both branches read the file synchronously, so they run on the thread pool; the token
            // only prevents the start and is not seen inside GetPageSizes.
            return await Task.Run(
                () => document.Kind == DocumentKind.Image
                    ? (IReadOnlyList<DocumentPageSize>)[ReadImageSize(path)]
                    : _rasterizer.GetPageSizes(path),
                cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch
        {
            return [];
        }
    }

    public async Task<byte[]?> RenderPageAsync(
        Document document,
        int pageNumber,
        int targetPixelWidth,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(document);
        // Page numbers are 1-based here; a zero or negative page or width returns null without
        // touching the file.
        if (!IsRenderable(document) || pageNumber < 1 || targetPixelWidth < 1)
        {
            return null;
        }

        var path = _fileStore.OriginalPath(document.Id, document.Extension);
        try
        {
            // The stored thumbnail is page 1 at ≤240px — good enough for the tab preview and sparing a
            // rasterizer invocation on every library open.
            if (pageNumber == 1 &&
                targetPixelWidth <= StoredThumbnailMaxWidth &&
                _fileStore.ThumbnailExists(document.Id))
            {
                return await File.ReadAllBytesAsync(_fileStore.ThumbnailPath(document.Id), cancellationToken)
                    .ConfigureAwait(false);
            }

            return await Task.Run(
                () => document.Kind == DocumentKind.Image
                    ? _thumbnailer.CreatePngFromImageFile(path, targetPixelWidth)
                    : _rasterizer.RenderPageToWidthPng(path, pageNumber - 1, targetPixelWidth, cancellationToken),
                cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Documents without a stored original or of a non-paged kind give empty sizes and null
    /// bitmaps.
    /// </summary>
    private static bool IsRenderable(Document document) =>
        document.HasOriginal && DocumentKindDisplay.IsPaged(document.Kind);

    private static DocumentPageSize ReadImageSize(string path)
    {
        // SKCodec reads only the header, so sizing a large scan avoids decoding its pixels.
        using var codec = SKCodec.Create(path)
            ?? throw new InvalidOperationException($"Could not read the image header: {path}");
        return new DocumentPageSize(
            codec.Info.Width * PointsPerImagePixel,
            codec.Info.Height * PointsPerImagePixel);
    }
}
