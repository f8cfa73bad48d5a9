namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// Rodzaj dokumentu rozpoznany z rozszerzenia pliku.
/// </summary>
public enum DocumentKind
{
    /// <summary>
    /// Pdf is the zero value, so default(DocumentKind) reads as a PDF.
    /// </summary>
    Pdf,
    Image,
    PlainText,
    /// <summary>Docx/odt/rtf.</summary>
    WordProcessing,
    /// <summary>Xlsx/ods.</summary>
    Spreadsheet,
    /// <summary>Pptx/odp.</summary>
    Presentation,
}
