/*
 * Reads a PDF's page count and sizes, and renders one page to PNG either at a DPI, optionally
 * grayscale, or at a pixel width.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IPdfRasterizer
{
    int GetPageCount(string path);

    IReadOnlyList<DocumentPageSize> GetPageSizes(string path);

    byte[] RenderPagePng(string path, int pageIndex, int dpi, bool grayscale, CancellationToken ct);

    byte[] RenderPageToWidthPng(string path, int pageIndex, int pixelWidth, CancellationToken ct);
}
