namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// Ein Snippet-Segment: `IsHit == true` ist Treffertext, `false` der umgebende Kontext.
/// </summary>
public sealed record SnippetSegment(string Text, bool IsHit);
