/*
 * Maps lowercase file extensions to document kinds, so a file name's format can be checked and
 * classified by its extension alone.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// The document formats accepted into the document library.
/// </summary>
public static class SupportedDocumentFormats
{
    /// <summary>
    /// Keys are stored lowercase and without a dot, and compared ordinally, so lookups depend on
    /// NormalizeExtension producing that same form.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, DocumentKind> Map =
        new Dictionary<string, DocumentKind>(StringComparer.Ordinal)
        {
            ["pdf"]  = DocumentKind.Pdf,

            ["png"]  = DocumentKind.Image,
            ["jpg"]  = DocumentKind.Image,
            ["jpeg"] = DocumentKind.Image,
            ["bmp"]  = DocumentKind.Image,

            ["txt"]  = DocumentKind.PlainText,
            ["md"]   = DocumentKind.PlainText,
            ["csv"]  = DocumentKind.PlainText,
            ["log"]  = DocumentKind.PlainText,

            ["docx"] = DocumentKind.WordProcessing,
            ["dotx"] = DocumentKind.WordProcessing,
            ["docm"] = DocumentKind.WordProcessing,
            ["odt"]  = DocumentKind.WordProcessing,

            ["xlsx"] = DocumentKind.Spreadsheet,
            ["xls"]  = DocumentKind.Spreadsheet,
            ["ods"]  = DocumentKind.Spreadsheet,

            ["pptx"] = DocumentKind.Presentation,
            ["odp"]  = DocumentKind.Presentation,
        };

    /// <summary>
    /// The cast holds because the dictionary's key collection implements IReadOnlyCollection.
    /// </summary>
    public static IReadOnlyCollection<string> Extensions => (IReadOnlyCollection<string>)Map.Keys;

    /// <summary>Resolves the kind for a file name; false when the format is not supported.</summary>
    public static bool TryGetKind(string fileName, out DocumentKind kind)
    {
        // Kind gets a placeholder for the early return, so callers must check the result rather
        // than trust the Pdf value.
        kind = DocumentKind.Pdf;
        if (string.IsNullOrWhiteSpace(fileName))
            return false;

        // Example: "Report.PDF" normalizes to "pdf" and resolves to Pdf, while "archive.tar.gz"
        // gives "gz", which is absent, so the result is false.
        return Map.TryGetValue(NormalizeExtension(fileName), out kind);
    }

    public static bool IsSupported(string fileName) => TryGetKind(fileName, out _);

    public static string NormalizeExtension(string fileName)
    {
        ArgumentNullException.ThrowIfNull(fileName);
        // Only the final extension counts, and case is folded so "JPG" and "jpg" behave alike.
        return Path.GetExtension(fileName).TrimStart('.').ToLowerInvariant();
    }
}
