namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// Ein Suchauftrag. <c>Text</c> ist der eigentliche Suchbegriff (Stichwort, Lucene-Query-Syntax);
/// die übrigen Angaben filtern das Ergebnis.
/// </summary>
public sealed record DocumentSearchRequest(
    string? Text,
    IReadOnlyList<string>? TagNames,
    string? PersonKey,
    IReadOnlyList<DocumentKind>? Kinds,
    DateOnly? DateFrom,
    DateOnly? DateTo,
    int Limit = 500,
    string? FacilityKey = null);
