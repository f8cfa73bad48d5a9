/*
 * Reads a pptx file as a zip archive and turns each slide part into one extracted unit, numbered
 * by the digits in its part name and ordered by them, holding the text of its DrawingML paragraphs
 * joined by newlines.
 */
using System.IO.Compression;
using System.Xml.Linq;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Extraction;

/// <summary>PowerPoint presentations (pptx): one unit per slide, in slide-number order.</summary>
public sealed class OpenXmlPresentationExtractor : IDocumentTextExtractor
{
    private static readonly XNamespace A = "http://schemas.openxmlformats.org/drawingml/2006/main";

    public bool CanHandle(DocumentKind kind, string extension) => extension == "pptx";

    public IReadOnlyList<ExtractedUnit> Extract(string path, CancellationToken ct)
    {
        using var archive = ZipFile.OpenRead(path);
        var slides = archive.Entries
            .Where(e => e.FullName.StartsWith("ppt/slides/slide", StringComparison.Ordinal) && e.FullName.EndsWith(".xml", StringComparison.Ordinal))
            .Select(e => (Entry: e, Number: int.TryParse(e.FullName["ppt/slides/slide".Length..^4], out var n) ? n : 0))
            .Where(s => s.Number > 0)
            .OrderBy(s => s.Number);
        List<ExtractedUnit> units = [];
        foreach (var (entry, number) in slides)
        {
            ct.ThrowIfCancellationRequested();
            using var stream = entry.Open();
            // Text runs inside a paragraph are joined without separators and empty paragraphs are
            // skipped, so a slide without text still yields a unit with empty text.
            var paragraphs = XDocument.Load(stream).Descendants(A + "p")
                .Select(p => string.Concat(p.Descendants(A + "t").Select(t => t.Value)))
                .Where(t => t.Length > 0);
            units.Add(new ExtractedUnit(number, "", string.Join('\n', paragraphs)));
        }
        return units;
    }
}
