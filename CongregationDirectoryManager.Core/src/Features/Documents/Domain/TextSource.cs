/*
 * Origin of a page's text: OCR, PDF text layer, extraction or manual entry.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public enum TextSource
{
    Ocr,
    PdfTextLayer,
    Extracted,
    Manual,
}
