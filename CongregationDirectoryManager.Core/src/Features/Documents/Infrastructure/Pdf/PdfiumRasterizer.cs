/*
 * Reads page counts, page sizes and PNG page images from PDFs through PDFtoImage's Conversion,
 * always passing the whole file's bytes. Each call reads the file into memory before taking the
 * lock, so file I/O does not hold up another caller's rendering. Both public render methods funnel
 * into Render, which can convert the bitmap to grayscale before PNG encoding.
 */
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using PDFtoImage;
using SkiaSharp;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Pdf;

/// <summary>
/// Renders PDF pages to PNG with PDFium (PDFtoImage).
/// </summary>
/// <remarks>
/// PDFium is not reentrant, so rendering is guarded by a semaphore.
/// </remarks>
public sealed class PdfiumRasterizer : IPdfRasterizer, IDisposable
{
    /// <summary>
    /// Initial and maximum count of 1, so at most one PDFium call runs at a time on this instance,
    /// whichever method makes it.
    /// </summary>
    private readonly SemaphoreSlim _pdfiumLock = new(1, 1);

    public int GetPageCount(string path)
    {
        var bytes = File.ReadAllBytes(path);
        _pdfiumLock.Wait();
        try
        {
            return Conversion.GetPageCount(bytes);
        }
        finally
        {
            _pdfiumLock.Release();
        }
    }

    public IReadOnlyList<DocumentPageSize> GetPageSizes(string path)
    {
        var bytes = File.ReadAllBytes(path);
        _pdfiumLock.Wait();
        try
        {
            return Conversion.GetPageSizes(bytes).Select(s => new DocumentPageSize(s.Width, s.Height)).ToList();
        }
        finally
        {
            _pdfiumLock.Release();
        }
    }

    public byte[] RenderPagePng(string path, int pageIndex, int dpi, bool grayscale, CancellationToken ct) =>
        Render(path, pageIndex, new RenderOptions { Dpi = dpi }, grayscale, ct);

    /// <summary>
    /// Only the width is fixed here; WithAspectRatio lets the height follow the page's proportions,
    /// and this path never applies grayscale.
    /// </summary>
    public byte[] RenderPageToWidthPng(string path, int pageIndex, int pixelWidth, CancellationToken ct) =>
        Render(path, pageIndex, new RenderOptions { Width = pixelWidth, WithAspectRatio = true }, grayscale: false, ct);

    private byte[] Render(string path, int pageIndex, RenderOptions options, bool grayscale, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var bytes = File.ReadAllBytes(path);

        // Cancellation is honoured before the file is read and while queued for the lock, but once
        // PDFium starts rendering the page the call runs to completion.
        _pdfiumLock.Wait(ct);
        try
        {
            using var bitmap = Conversion.ToImage(bytes, pageIndex, options: options);
            // When grayscale is false this is null, the using declaration accepts that, and gray
            // ?? bitmap below encodes the color bitmap instead.
            using var gray = grayscale ? ToGrayscale(bitmap) : null;
            using var image = SKImage.FromBitmap(gray ?? bitmap);
            using var data = image.Encode(SKEncodedImageFormat.Png, quality: 90);
            return data.ToArray();
        }
        finally
        {
            _pdfiumLock.Release();
        }
    }

    /// <summary>Readability for scans; the original is untouched either way.</summary>
    private static SKBitmap ToGrayscale(SKBitmap source)
    {
        var output = new SKBitmap(source.Width, source.Height, SKColorType.Gray8, SKAlphaType.Opaque);
        using var canvas = new SKCanvas(output);
        using var paint = new SKPaint { ColorFilter = SKColorFilter.CreateColorMatrix(GrayscaleMatrix) };
        canvas.DrawBitmap(source, 0, 0, paint);
        canvas.Flush();
        return output;
    }

    /// <summary>
    /// Rows give the output R, G, B and A from the source R, G, B, A and a constant; the first
    /// three rows use the Rec. 601 luma weights, so pure red (255,0,0) becomes about 76 on every
    /// channel, and the last row passes alpha through.
    /// </summary>
    private static readonly float[] GrayscaleMatrix =
    [
        0.299f, 0.587f, 0.114f, 0, 0,
        0.299f, 0.587f, 0.114f, 0, 0,
        0.299f, 0.587f, 0.114f, 0, 0,
        0f,     0f,     0f,     1, 0,
    ];

    public void Dispose() => _pdfiumLock.Dispose();
}
