/*
 * Opens the file as a zip, parses its content.xml into an XDocument and picks a layout from the
 * path's extension. Spreadsheets give one unit per table element, with tab-separated cells and
 * newline-separated rows. Presentations give one unit per draw:page, labelled by the page name.
 * Any other extension, odt included, gives a single unnamed unit holding every paragraph and
 * heading. A zip without content.xml throws InvalidDataException.
 */
using System.IO.Compression;
using System.Xml.Linq;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Extraction;

/// <summary>
/// Native OpenDocument (odt/ods/odp): content.xml in the zip, all ODF namespaces resolved as
/// Clark-notated literals. Single part each (styles ignored); presentations yield one unit per page.
/// </summary>
public sealed class OpenDocumentExtractor : IDocumentTextExtractor
{
    private static readonly XNamespace Text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
    private static readonly XNamespace Table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
    private static readonly XNamespace Draw = "urn:oasis:names:tc:opendocument:xmlns:drawing:1.0";
    private static readonly HashSet<string> Extensions = new(StringComparer.Ordinal) { "odt", "ods", "odp" };

    public bool CanHandle(DocumentKind kind, string extension) => Extensions.Contains(extension);

    public IReadOnlyList<ExtractedUnit> Extract(string path, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        // The archive and entry stream are disposed inside LoadContent, so the returned document
        // is fully in memory and the file is not held open afterwards.
        var content = LoadContent(path);
        var extension = SupportedDocumentFormats.NormalizeExtension(path);

        // The branch is chosen from the path's extension, not the DocumentKind passed to
        // CanHandle, so an unknown extension falls through to the single-unit paragraph output.
        return extension switch
        {
            "ods" => ExtractSpreadsheet(content),
            "odp" => ExtractPresentation(content, ct),
            _ => [new ExtractedUnit(Number: 1, Label: null, string.Join('\n', ParagraphTexts(content.Root)))],
        };
    }

    private static XDocument LoadContent(string path)
    {
        using var archive = ZipFile.OpenRead(path);
        var entry = archive.GetEntry("content.xml")
            ?? throw new InvalidDataException($"'{Path.GetFileName(path)}' is not an OpenDocument file (no content.xml).");

        using var stream = entry.Open();
        return XDocument.Load(stream);
    }

    private static IReadOnlyList<ExtractedUnit> ExtractSpreadsheet(XDocument content)
    {
        List<ExtractedUnit> units = [];
        var number = 0;
        // Descendants also finds nested tables, and each one becomes its own numbered unit.
        foreach (var table in content.Descendants(Table + "table"))
        {
            number++;
            var label = table.Attribute(Table + "name")?.Value;
            // Only direct row and cell children are read, and each cell's Value joins all of its
            // descendant text. For example, cells "a", "" and "" give "a\t\t", which is trimmed to
            // "a"; a row of only blank cells is dropped.
            var lines = table.Elements(Table + "table-row")
                .Select(row => string.Join('\t', row.Elements(Table + "table-cell").Select(cell => cell.Value)).TrimEnd('\t'))
                .Where(line => line.Trim().Length > 0);
            units.Add(new ExtractedUnit(number, label, string.Join('\n', lines)));
        }

        return units;
    }

    private static IReadOnlyList<ExtractedUnit> ExtractPresentation(XDocument content, CancellationToken ct)
    {
        List<ExtractedUnit> units = [];
        var number = 0;
        foreach (var page in content.Descendants(Draw + "page"))
        {
            ct.ThrowIfCancellationRequested();
            number++;
            var label = page.Attribute(Draw + "name")?.Value;
            units.Add(new ExtractedUnit(number, label, string.Join('\n', ParagraphTexts(page))));
        }

        return units;
    }

    /// <summary>
    /// A null root (an empty document) yields no lines; headings count as paragraphs, and
    /// paragraphs whose text is empty are skipped.
    /// </summary>
    private static IEnumerable<string> ParagraphTexts(XElement? root) =>
        root is null
            ? []
            : root.Descendants()
                .Where(e => e.Name == Text + "p" || e.Name == Text + "h")
                .Select(e => e.Value)
                .Where(v => v.Length > 0);
}
