using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Persistence;

/// <summary>
/// One page of a document, keyed by its 1-based number within the source file. Pages are the
/// unit the reader jumps to: a search result or a tag filter takes you to the exact page a
/// congregation member needs, rather than page one of a file that may run to hundreds.
/// </summary>
public sealed class DocumentPageEntity
{
    /// <summary>
    /// Row key only; pages are addressed by (DocumentId, PageNumber), which the configuration makes
    /// unique.
    /// </summary>
    public int Id { get; set; }

    public int DocumentId { get; set; }
    public DocumentEntity Document { get; set; } = null!;

    /// <summary>1-based. Images are a single page numbered 1.</summary>
    public int PageNumber { get; set; }

    /// <summary>
    /// Printed page number as written on the page — a string because it may be non-numeric
    /// ("iv", "A-3", "—") and is often absent. Displayed in addition to the physical page, which
    /// remains the navigation target.
    /// </summary>
    public string? Label { get; set; }

    /// <summary>
    /// Empty for a scanned page that OCR produced nothing for. It still has a row so page
    /// numbering stays contiguous and the viewer can show the rendered page.
    /// </summary>
    public string Text { get; set; } = "";

    /// <summary>
    /// Says whether Text came from the embedded layer or from recognition; Confidence is null for
    /// the layer case.
    /// </summary>
    public TextSource Source { get; set; }

    /// <summary>Recognition confidence 0-100; null when the text came from a text layer.</summary>
    public int? Confidence { get; set; }
}
