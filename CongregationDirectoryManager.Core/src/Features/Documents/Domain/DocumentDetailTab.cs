/*
 * Two tabs of a document's detail view: preview or text.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public enum DocumentDetailTab
{
    Preview,
    Text
}
