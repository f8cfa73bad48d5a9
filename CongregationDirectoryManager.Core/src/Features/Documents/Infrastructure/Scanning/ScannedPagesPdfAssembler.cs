using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Scanning;

/// <summary>
/// Merges scanned page images into one PDF, one page per image, each page sized to its image so a
/// 300 DPI A4 scan gives an A4 page.
/// </summary>
public sealed class ScannedPagesPdfAssembler
{
    public Task AssembleAsync(IReadOnlyList<string> imagePaths, string outputPath, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(imagePaths);
        ArgumentException.ThrowIfNullOrWhiteSpace(outputPath);
        if (imagePaths.Count == 0)
        {
            throw new InvalidOperationException("There are no scanned pages to merge.");
        }

        return Task.Run(() =>
        {
            using var pdf = new PdfDocument();
            foreach (var imagePath in imagePaths)
            {
                cancellationToken.ThrowIfCancellationRequested();
                using var image = XImage.FromFile(imagePath);
                var page = pdf.AddPage();
                page.Width = XUnit.FromPoint(image.PointWidth);
                page.Height = XUnit.FromPoint(image.PointHeight);
                using var graphics = XGraphics.FromPdfPage(page);
                graphics.DrawImage(image, 0, 0, image.PointWidth, image.PointHeight);
            }
            pdf.Save(outputPath);
        }, cancellationToken);
    }
}
