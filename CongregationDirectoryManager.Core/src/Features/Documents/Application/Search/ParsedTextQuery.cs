using Lucene.Net.Search;

namespace CongregationDirectoryManager.Core.Features.Documents.Application.Search;

/// <summary>The result of parsing the search expression: the Lucene query and the parsing mode.</summary>
/// <param name="Query">The Lucene query built from the search expression.</param>
/// <param name="UsedSyntaxFallback"><c>true</c> if the strict query syntax did not accept the text and a fallback was used.</param>
/// <param name="ParsedQuery">The textual form of the resulting <paramref name="Query"/>.</param>
public sealed record ParsedTextQuery(Query Query, bool UsedSyntaxFallback, string? ParsedQuery);
