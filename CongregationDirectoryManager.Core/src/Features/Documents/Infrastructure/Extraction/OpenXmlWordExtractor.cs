/*
 * Opens a Word file as a zip archive and returns the text of its main document part as a single
 * unit numbered 1, one line per non-empty paragraph.
 */
using System.IO.Compression;
using System.Xml.Linq;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Extraction;

/// <summary>Word documents (docx/dotx/docm): the paragraphs of word/document.xml as one unit.</summary>
public sealed class OpenXmlWordExtractor : IDocumentTextExtractor
{
    private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
    private static readonly HashSet<string> Extensions = new(StringComparer.Ordinal) { "docx", "dotx", "docm" };

    public bool CanHandle(DocumentKind kind, string extension) => Extensions.Contains(extension);

    public IReadOnlyList<ExtractedUnit> Extract(string path, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        using var archive = ZipFile.OpenRead(path);
        // A zip without this part fails with InvalidDataException rather than producing an empty
        // unit.
        var entry = archive.GetEntry("word/document.xml")
            ?? throw new InvalidDataException($"'{Path.GetFileName(path)}' is not a Word document (no word/document.xml).");
        using var stream = entry.Open();
        // Descendants also reaches paragraphs nested in tables, so each table cell's text appears
        // as its own lines, with the runs of a paragraph joined without separators.
        var paragraphs = XDocument.Load(stream).Descendants(W + "p")
            .Select(p => string.Concat(p.Descendants(W + "t").Select(t => t.Value)))
            .Where(t => t.Length > 0);
        return [new ExtractedUnit(1, "", string.Join('\n', paragraphs))];
    }
}
