/*
 * Turns one stored document into page texts. It loads the document, marks it running and reports
 * Started. It then extracts pages on the thread pool and saves a thumbnail. The pages and mean OCR
 * confidence are stored, the original file is removed when it is not kept, and the document is
 * re-indexed. Every stage reports a ProcessingEvent to the given progress sink. A cancellation
 * through the passed token requeues the document as pending, and any other exception is stored as
 * its failure message.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Application;

using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;

/// <summary>The OCR/extraction brain. Text-first: a document that is neither a
/// PDF nor an image files its extracted text with no OCR; an image is OCR'd,
/// and a PDF gets a per-page decision between its text layer and Tesseract
/// (OCR is always used when the document forces it).</summary>
public sealed partial class DocumentProcessor : IDocumentProcessor
{
    /// <summary>
    /// OcrDpi is used for grayscale page renders fed to OCR. The thumbnail constants are used for a
    /// colour render of page 0 scaled to the maximum width.
    /// </summary>
    private const int OcrDpi = 300;
    private const int ThumbnailDpi = 110;
    private const int ThumbnailMaxWidth = 240;

    private readonly IDocumentService _documents;
    private readonly IDocumentFileStore _fileStore;
    private readonly IPdfTextExtractor _pdfTextExtractor;
    private readonly IPdfRasterizer _rasterizer;
    private readonly IOcrEngine _ocrEngine;
    private readonly IDocumentTextExtractor _textExtractor;
    private readonly IThumbnailer _thumbnailer;
    private readonly IDocumentIndexer _indexer;

    public DocumentProcessor(
        IDocumentService documents,
        IDocumentFileStore fileStore,
        IPdfTextExtractor pdfTextExtractor,
        IPdfRasterizer rasterizer,
        IOcrEngine ocrEngine,
        IDocumentTextExtractor textExtractor,
        IThumbnailer thumbnailer,
        IDocumentIndexer indexer)
    {
        ArgumentNullException.ThrowIfNull(documents);
        ArgumentNullException.ThrowIfNull(fileStore);
        ArgumentNullException.ThrowIfNull(pdfTextExtractor);
        ArgumentNullException.ThrowIfNull(rasterizer);
        ArgumentNullException.ThrowIfNull(ocrEngine);
        ArgumentNullException.ThrowIfNull(textExtractor);
        ArgumentNullException.ThrowIfNull(thumbnailer);
        ArgumentNullException.ThrowIfNull(indexer);
        _documents = documents;
        _fileStore = fileStore;
        _pdfTextExtractor = pdfTextExtractor;
        _rasterizer = rasterizer;
        _ocrEngine = ocrEngine;
        _textExtractor = textExtractor;
        _thumbnailer = thumbnailer;
        _indexer = indexer;
    }

    /// <summary>
    /// Marks the document running, extracts (or OCRs) its pages off the caller's thread, stores the
    /// pages and a first-page thumbnail, drops an original that is not kept, and re-indexes it. A
    /// failure is stored on the document; a cancelled run leaves it pending for the next start.
    /// </summary>
    public async Task ProcessAsync(int id, IProgress<ProcessingEvent> progress, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(progress);
        // A missing or deleted document returns at once, with no state change and no event
        // reported, not even Started.
        Document? document = _documents.Get(id);
        if (document is null || document.IsDeleted)
        {
            return;
        }

        string path = _fileStore.OriginalPath(id, document.Extension);
        _documents.MarkRunning(id);
        // Started carries unit 0 and the document's stored PageCount. Later Progress events use
        // the count the extractor finds, which may differ.
        progress.Report(Event(ProcessingEventKind.Started, document, 0, document.PageCount));
        try
        {
            // The token passed to Task.Run only stops the work from starting if cancellation is
            // already requested. Once it runs, the extractors check the token themselves between
            // pages or units.
            var (pages, confidence) = await Task.Run(() => ExtractPages(document, path, progress, ct), ct);
            // The thumbnail is made after extraction, while the original file still exists. Kinds
            // other than PDF and image give null, so no thumbnail is saved for them.
            byte[]? thumbnail = await Task.Run(() => CreateThumbnail(document, path, ct), ct);
            if (thumbnail is not null)
            {
                await _fileStore.SaveThumbnailAsync(id, thumbnail, ct);
            }
            // Results are stored before the original is deleted, so a failure earlier in the try
            // block leaves the file in place for a retry.
            _documents.CompleteProcessing(id, pages, confidence);
            if (!document.HasOriginal)
            {
                _fileStore.DeleteOriginal(id, document.Extension);
            }
            // Indexing ignores cancellation once results are stored. An indexing exception still
            // falls into the general catch and is recorded as a failure, even though
            // CompleteProcessing already ran.
            await _indexer.IndexAsync(id, CancellationToken.None);
            progress.Report(Event(ProcessingEventKind.Completed, document, pages.Count, pages.Count));
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // This branch runs only when the passed token is cancelled. An
            // OperationCanceledException from any other source is stored as a failure below. The
            // document goes back to pending with its ForceOcr flag kept.
            _documents.RequestProcessing(id, document.ForceOcr);
            progress.Report(Event(ProcessingEventKind.Cancelled, document, 0, 0));
        }
        catch (Exception ex)
        {
            _documents.FailProcessing(id, ex.Message);
            progress.Report(Event(ProcessingEventKind.Failed, document, 0, 0, ex.Message));
        }
    }

    /// <summary>A PDF's first page or an image, scaled to the thumbnail width; other kinds have none.</summary>
    private byte[]? CreateThumbnail(Document document, string path, CancellationToken ct) => document.Kind switch
    {
        DocumentKind.Pdf => _thumbnailer.CreatePng(_rasterizer.RenderPagePng(path, 0, ThumbnailDpi, grayscale: false, ct), ThumbnailMaxWidth),
        DocumentKind.Image => _thumbnailer.CreatePngFromImageFile(path, ThumbnailMaxWidth),
        _ => null,
    };

    private (IReadOnlyList<ProcessedPage> Pages, int? Confidence) ExtractPages(
        Document document, string path, IProgress<ProcessingEvent>? progress, CancellationToken ct)
    {
        // Any kind that is neither Pdf nor Image goes to the text extractor, not only office
        // formats.
        return document.Kind switch
        {
            DocumentKind.Pdf => ExtractPdf(document, path, progress, ct),
            DocumentKind.Image => ExtractImage(document, path, ct),
            _ => ExtractOffice(document, path, progress, ct)
        };
    }

    private (IReadOnlyList<ProcessedPage> Pages, int? Confidence) ExtractPdf(
        Document document, string path, IProgress<ProcessingEvent>? progress, CancellationToken ct)
    {
        // The page count comes from the rasterizer, not the text layer. Pages beyond the end of a
        // shorter text layer therefore fall back to OCR, and with ForceOcr the text layer is never
        // read.
        int pageCount = _rasterizer.GetPageCount(path);
        IReadOnlyList<string>? textLayer = document.ForceOcr ? null : _pdfTextExtractor.ExtractPageTexts(path, ct);

        var processedPages = new List<ProcessedPage>(pageCount);
        var ocrConfidences = new List<int>();

        for (var i = 0; i < pageCount; i++)
        {
            ct.ThrowIfCancellationRequested();
            int pageNumber = i + 1;
            string? textLayerPage = textLayer != null && i < textLayer.Count ? textLayer[i] : null;

            // A non-null text-layer entry is used as is, even an empty string, and no OCR runs for
            // that page.
            if (!document.ForceOcr && textLayerPage != null)
            {
                processedPages.Add(new ProcessedPage(pageNumber, null, textLayerPage, TextSource.PdfTextLayer, null));
            }
            else
            {
                byte[] png = _rasterizer.RenderPagePng(path, i, OcrDpi, grayscale: true, ct);
                OcrPageResult ocr = _ocrEngine.Recognize(png, ct);
                // Only OCR'd pages add to the confidence list. For example, a text-layer page plus
                // OCR pages at 80 and 91 give a mean of 85.5.
                ocrConfidences.Add(ocr.MeanConfidence);
                processedPages.Add(new ProcessedPage(pageNumber, null, ocr.Text, TextSource.Ocr, ocr.MeanConfidence));
            }

            // Progress is reported after each page as the 1-based page number over pageCount, for
            // example 3 of 10.
            progress?.Report(Event(ProcessingEventKind.Progress, document, pageNumber, pageCount));
        }

        return (processedPages, MeanOrNull(ocrConfidences));
    }

    private (IReadOnlyList<ProcessedPage> Pages, int? Confidence) ExtractImage(
        Document document, string path, CancellationToken ct)
    {
        // The whole image is read into memory and treated as a single page 1. The document's
        // confidence equals that page's confidence.
        byte[] bytes = File.ReadAllBytes(path);
        OcrPageResult ocr = _ocrEngine.Recognize(bytes, ct);
        return (new[] { new ProcessedPage(1, null, ocr.Text, TextSource.Ocr, ocr.MeanConfidence) }, ocr.MeanConfidence);
    }

    private (IReadOnlyList<ProcessedPage> Pages, int? Confidence) ExtractOffice(
        Document document, string path, IProgress<ProcessingEvent>? progress, CancellationToken ct)
    {
        // The extractor's own unit numbers and labels become page numbers and labels. Confidence
        // is null because no OCR ran.
        IReadOnlyList<ExtractedUnit> units = _textExtractor.Extract(path, ct);
        var pages = new List<ProcessedPage>(units.Count);
        foreach (ExtractedUnit unit in units)
        {
            ct.ThrowIfCancellationRequested();
            pages.Add(new ProcessedPage(unit.Number, unit.Label, unit.Text, TextSource.Extracted, null));
            progress?.Report(Event(ProcessingEventKind.Progress, document, unit.Number, units.Count));
        }

        return (pages, null);
    }

    /// <summary>
    /// Null means no page was OCR'd, such as a PDF read wholly from its text layer. Math.Round
    /// rounds midpoints to even, so 85.5 gives 86 and 84.5 gives 84.
    /// </summary>
    private static int? MeanOrNull(IReadOnlyCollection<int> confidences)
        => confidences.Count == 0 ? null : (int)Math.Round(confidences.Average());

    /// <summary>
    /// QueuedCount is left 0 here; the processor has no view of the queue.
    /// </summary>
    private static ProcessingEvent Event(ProcessingEventKind kind, Document document, int unit, int unitTotal, string? error = null)
        => new(kind, document.Id, document.Title, unit, unitTotal, 0, error);
}
