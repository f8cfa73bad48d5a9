/*
 * Gets a document's page sizes and renders one page, by page number, to image bytes at a target
 * pixel width.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IDocumentPageRenderer
{
    Task<IReadOnlyList<DocumentPageSize>> GetPageSizesAsync(Document document, CancellationToken cancellationToken);

    Task<byte[]> RenderPageAsync(Document document, int pageNumber, int targetPixelWidth, CancellationToken cancellationToken);
}
