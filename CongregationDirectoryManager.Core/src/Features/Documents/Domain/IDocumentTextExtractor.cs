/*
 * Reports whether it handles a kind and extension, then extracts units from a file.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IDocumentTextExtractor
{
    bool CanHandle(DocumentKind kind, string extension);

    IReadOnlyList<ExtractedUnit> Extract(string path, CancellationToken ct);
}
