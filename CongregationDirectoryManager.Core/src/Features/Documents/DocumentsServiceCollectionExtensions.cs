using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Extraction;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Imaging;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Ocr;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Pdf;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Scanning;
using Microsoft.Extensions.DependencyInjection;

namespace CongregationDirectoryManager.Core.Features.Documents;

/// <summary>
/// DI registration for the document pipeline. Wires the
/// extractor registry, the per-format extractors, OCR, page rendering
/// and the single <see cref="DocumentProcessor"/>.
/// </summary>
public static class DocumentsServiceCollectionExtensions
{
    public static IServiceCollection AddCdmDocumentProcessing(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        services.AddSingleton<IDocumentTextExtractor, DocumentTextExtractorRegistry>();
        services.AddSingleton<IPdfTextExtractor, PdfPigTextExtractor>();
        // PDFium and SkiaSharp ship native builds for Windows, Linux and macOS.
        services.AddSingleton<IPdfRasterizer, PdfiumRasterizer>();
        services.AddSingleton<IThumbnailer, SkiaThumbnailer>();
        services.AddSingleton<IDocumentPageRenderer, DocumentPageRenderer>();
        services.AddSingleton<IOcrEngine, TesseractOcrEngine>();
        services.AddSingleton<IOcrAvailability, OcrAvailabilityProbe>();

        services.AddSingleton<DocumentProcessor>();
        // Forwards to the concrete registration so both service types resolve to one shared
        // instance; registering DocumentProcessor again against the interface would build a
        // second, separate singleton.
        services.AddSingleton<IDocumentProcessor>(sp => sp.GetRequiredService<DocumentProcessor>());
        services.AddSingleton<IDocumentProcessingQueue, DocumentProcessingQueue>();
        // Where Windows' WIA is not there, a stand-in scanner hands back a page (stubs/Scanner).
        if (!OperatingSystem.IsWindows())
        {
            services.AddSingleton<IScannerService, BlankPageScannerService>();
        }
        return services;
    }
}
