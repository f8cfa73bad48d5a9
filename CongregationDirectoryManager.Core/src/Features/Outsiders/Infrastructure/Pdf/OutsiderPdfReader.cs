using System.Globalization;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;

/// <summary>
/// Odczytuje wypełnione formularze AcroForm "Lista obcych" na poziomie adnotacji/dictionary.
/// Wartości pól (/V) odczytywane są po nazwie (/T) bez geometrycznego wyszukiwania. Wartość checkboxa "skon"
/// dekodowana przez <see cref="OutsiderPdfColumns.IsChecked"/>.
/// Silnik zwraca surowe wartości (int/string) i przekazuje je do wspólnego modelu <see cref="OutsiderSheetData"/>.
/// </summary>
public sealed class OutsiderPdfReader
{
    // instalacja resolvera fontów PdfSharp - ta sama co w PublisherRecords
    static OutsiderPdfReader() => PdfFontResolverInstaller.EnsureInstalled();

    /// <param name="password">Opcjonalne hasło do pliku, null gdy nie podano</param>
    public OutsiderSheetData Read(string filePath, string? password = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);
        using var doc = Open(filePath, password);

        var pdfFields = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (PdfPage page in doc.Pages)
        {
            PdfArray? annots = page.Elements.GetArray("/Annots");
            if (annots == null)
                continue;

            foreach (PdfItem item in annots.Elements)
            {
                // Annots entries may be indirect references or inline dictionaries; both forms are
                // resolved to the annotation dictionary.
                var ann = (item as PdfReference)?.Value as PdfDictionary ?? item as PdfDictionary;
                // Only widget annotations carrying a /T name count as form fields; links and other
                // annotations are skipped.
                if (ann == null || ann.Elements.GetName("/Subtype") != "/Widget" || !ann.Elements.ContainsKey("/T"))
                    continue;

                var name = ann.Elements.GetString("/T");
                if (name.Length == 0)
                    continue;

                // A repeated field name on a later page overwrites the earlier value, so the last
                // widget wins. A field without /V is stored as empty so that its row still exists.
                pdfFields[name] = ann.Elements.ContainsKey("/V") ? ann.Elements.GetString("/V") : string.Empty;
            }
        }

        // A missing or non-numeric "rok" or "okres" yields 0 rather than an error.
        var year = ParseInt(Get(pdfFields, "rok"));
        var periodNr = ParseInt(Get(pdfFields, "okres"));

        // "row{NN}_{suffix}" -> (NN, suffix); ignorujemy inne pola niż wzorzec Outsider
        var rows = new SortedDictionary<int, Dictionary<string, string>>();
        foreach (var (key, val) in pdfFields)
        {
            if (!OutsiderPdfColumns.TryParseRowField(key, out var rowNo, out var suffix))
                continue;
            if (!rows.TryGetValue(rowNo, out var target))
                rows[rowNo] = target = new(StringComparer.Ordinal);
            target[suffix] = val;
        }

        var list = new List<RawOutsiderRow>();
        foreach (var (rowNo, fields) in rows)
        {
            list.Add(new RawOutsiderRow(
                rowNo,
                Key: F(fields, "id"),
                DisplayName: F(fields, "nazwa"),
                ContactInfo: F(fields, "kontakt"),
                AdditionalInfo: F(fields, "info"),
                ContactSucceeded: OutsiderPdfColumns.IsChecked(Raw(fields, "skon")),
                ContactDate: F(fields, "datakont")));
        }

        return new OutsiderSheetData(Path.GetFileName(filePath), year, periodNr, list);
    }

    private static string Get(Dictionary<string, string> map, string key)
        => map.TryGetValue(key, out var v) ? v : string.Empty;

    private static int ParseInt(string text)
        => int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0;

    /// <summary>
    /// Otwiera plik w trybie importu, z hasłem lub bez. Błąd odczytu dotyczący hasła/szyfrowania
    /// zamieniany jest na <see cref="OutsiderPdfPasswordRequiredException"/>.
    /// </summary>
    private static PdfDocument Open(string filePath, string? password)
    {
        try
        {
            return password == null
                ? PdfReader.Open(filePath, PdfDocumentOpenMode.Import)
                : PdfReader.Open(filePath, password, PdfDocumentOpenMode.Import);
        }
        catch (PdfReaderException ex) when (IsPasswordError(ex))
        {
            // An empty password string counts as none given, so wrongPassword is false for both null
            // and "".
            throw new OutsiderPdfPasswordRequiredException(filePath, wrongPassword: !string.IsNullOrEmpty(password));
        }
    }

    private static bool IsPasswordError(Exception ex) =>
        ex.Message.Contains("password", StringComparison.OrdinalIgnoreCase)
        || ex.Message.Contains("encrypt", StringComparison.OrdinalIgnoreCase);

    private static string F(Dictionary<string, string> fields, string suffix)
        => fields.TryGetValue(suffix, out var v) ? v.Trim() : string.Empty;

    /// <summary>
    /// Surowa wartość pola (bez obcinania) - do dekodowania checkboxa przez <see cref="OutsiderPdfColumns.IsChecked"/>.
    /// </summary>
    private static string Raw(Dictionary<string, string> fields, string suffix)
        => fields.TryGetValue(suffix, out var v) ? v : string.Empty;
}
