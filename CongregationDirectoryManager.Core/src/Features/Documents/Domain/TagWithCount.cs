/*
 * Pairs a tag with the number of documents counted for it.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public sealed record TagWithCount(Tag Tag, int DocumentCount);
