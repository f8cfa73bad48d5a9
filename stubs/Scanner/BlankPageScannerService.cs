// Stand-in for the scanner device: WiaScannerService needs Windows' WIA, which is not there on
// other systems. This "scanner" hands back a blank A4 page at 150 DPI, rendered with SkiaSharp,
// so the scan dialog and the merging of scanned pages into a PDF run.
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using SkiaSharp;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Scanning;

public sealed class BlankPageScannerService : IScannerService
{
    private const int Width = 1240;
    private const int Height = 1754;

    public bool IsAvailable => true;

    public Task<string?> ScanPageAsync(CancellationToken cancellationToken) => Task.Run<string?>(() =>
    {
        cancellationToken.ThrowIfCancellationRequested();
        using var bitmap = new SKBitmap(Width, Height);
        bitmap.Erase(SKColors.White);
        using var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100);
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cdm-scans")).FullName;
        var path = Path.Combine(folder, $"scan-{Guid.NewGuid():N}.png");
        File.WriteAllBytes(path, data.ToArray());
        return path;
    }, cancellationToken);
}
