using CongregationDirectoryManager.Core.Features.Documents.Domain;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Pdf;

/// <summary>
/// Extracts the PDF's embedded text layer page by page (PdfPig). Per page, not per document: some
/// pages of a scanned file carry a text layer while others need OCR, so the answer has to be
/// per-page for the import pipeline to route each page correctly.
/// </summary>
public sealed class PdfPigTextExtractor : IPdfTextExtractor
{
    /// <summary>
    /// Letter-or-digit count a page must reach to be treated as having a usable text layer.
    /// </summary>
    private const int MinUsableLetterOrDigitCount = 20;

    public IReadOnlyList<string?> ExtractPageTexts(string path, CancellationToken ct)
    {
        var pages = new List<string?>();
        using var document = PdfDocument.Open(path);
        foreach (var page in document.GetPages())
        {
            ct.ThrowIfCancellationRequested();
            // Passing true ignores whitespace the extractor would otherwise add between words.
            var text = ContentOrderTextExtractor.GetText(page, true);
            // A whitespace-only layer on a scanned page is the usual shape: nothing to reuse, OCR it.
            pages.Add(HasUsableText(text) ? text : null);
        }

        // One entry per page in page order; null means the page needs OCR, so the list index is
        // the 0-based page.
        return pages;
    }

    private static bool HasUsableText(string text)
    {
        // Empty text counts as no layer, so the page goes to OCR.
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }

        var letterOrDigitCount = 0;
        foreach (var c in text)
        {
            // Returns as soon as the twentieth letter or digit is seen, so long pages are not
            // scanned to the end.
            if (char.IsLetterOrDigit(c) && ++letterOrDigitCount >= MinUsableLetterOrDigitCount)
            {
                return true;
            }
        }

        return false;
    }
}
