/*
 * Splits text into snippet segments for highlighting matches.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IDocumentTextHighlighter
{
    IReadOnlyList<SnippetSegment> Highlight(string text);
}
