/*
 * Extracts a filled monthly report sheet from a PDF. It collects widget field values by name, then
 * groups the row fields by ordinal into RawMonthlyReportRow entries. Header values come from the
 * rok and miesiac fields and from the document Title. An open failure about a password becomes
 * MonthlyReportPasswordRequiredException. Parsing of field names and values is left to
 * MonthlyReportColumns.
 */
using System.Globalization;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>
/// Reads the filled form from its AcroForm widgets: field values and <c>/T</c> names. The group label comes from the
/// document's Title metadata and the report date from the values of <c>rok</c>/<c>miesiac</c>.
/// </summary>
public sealed class PdfMonthlyReportReader
{
    /// <summary>
    /// Runs once before the type is first used, so the font resolver is in place before any
    /// document is opened.
    /// </summary>
    static PdfMonthlyReportReader()
    {
        PdfFontResolverInstaller.EnsureInstalled();
    }

    public MonthlyReportSheetData Read(string filePath, string? password = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);

        using PdfDocument document = Open(filePath, password);

        // Keyed by the widget's own /T name; when several widgets share a name, the last one read
        // across the pages wins.
        var fieldValues = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (PdfPage page in document.Pages)
        {
            PdfArray? annotations = page.Elements.GetArray("/Annots");
            if (annotations is null)
                continue;

            foreach (PdfItem item in annotations.Elements)
            {
                // Annotation entries may be indirect references or inline dictionaries; anything
                // else is skipped.
                PdfDictionary? annotation = item switch
                {
                    PdfReference { Value: PdfDictionary referenced } => referenced,
                    PdfDictionary direct => direct,
                    _ => null,
                };
                if (annotation is null || annotation.Elements.GetName("/Subtype") != "/Widget")
                    continue;

                // /T is inherited through parent fields; collect what the widget itself carries.
                if (!annotation.Elements.ContainsKey("/T"))
                    continue;

                string name = annotation.Elements.GetString("/T");
                if (name.Length == 0)
                    continue;

                // A widget with no /V records an empty string, so the field still exists when rows
                // are grouped.
                fieldValues[name] = annotation.Elements.ContainsKey("/V") ? annotation.Elements.GetString("/V") : "";
            }
        }

        // Year is null when rok is missing or is not an integer; month parsing is left to
        // MonthlyReportColumns.
        int? year = ParseYear(Get(fieldValues, "rok"));
        int? month = MonthlyReportColumns.ParseMonthOrdinal(Get(fieldValues, "miesiac"));
        string groupLabel = ExtractGroupLabel(document.Info.Title);

        // Sorted by ordinal, so rows come out in ascending row number whatever order the widgets
        // were found in.
        var byOrdinal = new SortedDictionary<int, Dictionary<string, string>>();
        foreach ((string name, string value) in fieldValues)
        {
            // Names that do not parse as a row ordinal plus a suffix are ignored here.
            if (!MonthlyReportColumns.TryParseRowField(name, out int ordinal, out string suffix))
                continue;
            if (!byOrdinal.TryGetValue(ordinal, out Dictionary<string, string>? row))
                byOrdinal[ordinal] = row = new Dictionary<string, string>(StringComparer.Ordinal);
            row[suffix] = value;
        }

        var rows = new List<RawMonthlyReportRow>();
        foreach ((int ordinal, Dictionary<string, string> fields) in byOrdinal)
        {
            string chor = F(fields, "chor");
            string auxPioneer = F(fields, "url");
            string other = F(fields, "inna");

            // A row is flagged when chor or url reads as affirmative, or when inna has any text
            // after trimming. These three values are not otherwise carried into the row.
            bool unrecognized = MonthlyReportColumns.IsAffirmative(chor)
                || MonthlyReportColumns.IsAffirmative(auxPioneer)
                || other.Length > 0;

            rows.Add(new RawMonthlyReportRow(
                RowNumber: ordinal,
                Key: F(fields, "id"),
                DisplayName: F(fields, "nazwa"),
                Participated: F(fields, "uczest"),
                BibleStudies: F(fields, "studia"),
                AuxiliaryPioneer: F(fields, "pp"),
                Hours: F(fields, "godz"),
                Remarks: F(fields, "uwaga"),
                HasLegacyFields: unrecognized));
        }

        return new MonthlyReportSheetData(Path.GetFileName(filePath), year, month, groupLabel, rows);
    }

    private static PdfDocument Open(string filePath, string? password)
    {
        try
        {
            return password is null
                ? PdfReader.Open(filePath, PdfDocumentOpenMode.Import)
                : PdfReader.Open(filePath, password, PdfDocumentOpenMode.Import);
        }
        catch (PdfSharp.Pdf.IO.PdfReaderException ex) when (IsPasswordError(ex))
        {
            // A null or empty password counts as none supplied, so wrongPassword is true only when
            // a non-empty password was tried.
            throw new MonthlyReportPasswordRequiredException(filePath, wrongPassword: !string.IsNullOrEmpty(password));
        }
    }

    /// <summary>
    /// Password errors are recognised only from the exception message text, matched
    /// case-insensitively.
    /// </summary>
    private static bool IsPasswordError(Exception ex) =>
        ex.Message.Contains("password", StringComparison.OrdinalIgnoreCase)
        || ex.Message.Contains("encrypt", StringComparison.OrdinalIgnoreCase);

    private static string Get(Dictionary<string, string> map, string key) =>
        map.TryGetValue(key, out string? value) ? value : "";

    /// <summary>
    /// Unlike Get, row values are trimmed, and a missing suffix yields an empty string.
    /// </summary>
    private static string F(Dictionary<string, string> fields, string suffix)
    {
        return fields.TryGetValue(suffix, out string? value) ? value.Trim() : "";
    }

    private static int? ParseYear(string text) =>
        int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : null;

    /// <summary>
    /// Keeps the title up to an em dash or an opening parenthesis, trimmed.
    /// </summary>
    private static string ExtractGroupLabel(string? title)
    {
        if (string.IsNullOrWhiteSpace(title))
            return "";

        string label = title;
        // Cuts only at an index above zero, so a title that starts with a dash or a parenthesis is
        // kept whole. For example, "Group 3 — May (copy)" becomes "Group 3".
        int cut = label.IndexOf('—');
        if (cut > 0)
            label = label[..cut];

        int paren = label.IndexOf('(');
        if (paren > 0)
            label = label[..paren];

        return label.Trim();
    }
}
