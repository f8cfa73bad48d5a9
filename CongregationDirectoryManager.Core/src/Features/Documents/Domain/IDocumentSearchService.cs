/*
 * Runs a search request and creates a highlighter for a query text.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IDocumentSearchService
{
    DocumentSearchResultSet Search(DocumentSearchRequest request);

    IDocumentTextHighlighter CreateHighlighter(string queryText);
}
