/*
 * Extracts a PDF's text as one string per page.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IPdfTextExtractor
{
    IReadOnlyList<string> ExtractPageTexts(string path, CancellationToken ct);
}
