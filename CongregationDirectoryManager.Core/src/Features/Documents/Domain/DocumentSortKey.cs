/*
 * Key for ordering documents: date added, document date or title.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public enum DocumentSortKey
{
    DateAdded,
    DocumentDate,
    Title,
}
