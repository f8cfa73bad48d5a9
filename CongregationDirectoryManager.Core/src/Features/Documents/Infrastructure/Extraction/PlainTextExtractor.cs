using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Extraction;

/// <summary>Plain text files (txt, md, csv, log): the whole file as one unit, encoding detected from its BOM (UTF-8 otherwise).</summary>
public sealed class PlainTextExtractor : IDocumentTextExtractor
{
    public bool CanHandle(DocumentKind kind, string extension) => kind == DocumentKind.PlainText;

    public IReadOnlyList<ExtractedUnit> Extract(string path, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return [new ExtractedUnit(1, "", File.ReadAllText(path))];
    }
}
