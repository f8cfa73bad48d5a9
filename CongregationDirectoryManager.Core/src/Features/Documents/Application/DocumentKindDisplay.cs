/*
 * Maps each document kind to what the screen shows for it: whether it is rendered as pages, its
 * icon, its Polish label, and the long and short name of one unit. Every switch ends in a
 * catch-all arm, so any kind not named there gets the generic icon, the label "Prezentacja" or the
 * unit "Strona"/"str.".
 */
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>How each document kind is shown: icon, label and the name of its units (page, sheet, slide).</summary>
public static class DocumentKindDisplay
{
    /// <summary>PDFs and images are the kinds shown as rendered pages.</summary>
    public static bool IsPaged(DocumentKind kind) => kind is DocumentKind.Pdf or DocumentKind.Image;

    /// <summary>
    /// Image and Presentation have no arm here and take the generic Document icon.
    /// </summary>
    public static AppIcon Icon(DocumentKind kind) => kind switch
    {
        DocumentKind.Pdf => AppIcon.DocumentPdf,
        DocumentKind.Spreadsheet => AppIcon.Excel,
        DocumentKind.PlainText or DocumentKind.WordProcessing => AppIcon.DocumentText,
        _ => AppIcon.Document,
    };

    public static string Label(DocumentKind kind) => kind switch
    {
        DocumentKind.Pdf => "PDF",
        DocumentKind.Image => "Obraz",
        DocumentKind.PlainText => "Tekst",
        DocumentKind.WordProcessing => "Dokument tekstowy",
        DocumentKind.Spreadsheet => "Arkusz kalkulacyjny",
        _ => "Prezentacja",
    };

    public static string UnitLong(DocumentKind kind) => kind switch
    {
        DocumentKind.Spreadsheet => "Arkusz",
        DocumentKind.Presentation => "Slajd",
        _ => "Strona",
    };

    public static string UnitShort(DocumentKind kind) => kind switch
    {
        DocumentKind.Spreadsheet => "ark.",
        DocumentKind.Presentation => "sl.",
        _ => "str.",
    };
}
