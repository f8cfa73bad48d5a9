namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// Das Ergebnis einer Volltextsuche.
/// </summary>
/// <param name="Hits">Die Treffer, gedeckelt durch <c>DocumentSearchRequest.Limit</c>.</param>
/// <param name="DidYouMean">Schreibweisen-Vorschlag; <c>null</c>, wo es keinen sinnvollen gibt.</param>
/// <param name="UsedSyntaxFallback">Wahr, wenn der Suchtext ein ungültiger Lucene-Query war und
/// stattdessen ersatzweise gesucht wurde.</param>
/// <param name="ParsedQuery">Die tatsächlich ausgeführte Abfrage — für Fehler-/Diagnose-Logging.</param>
public sealed record DocumentSearchResultSet(
    IReadOnlyList<DocumentSearchHit> Hits,
    string? DidYouMean,
    bool UsedSyntaxFallback,
    string ParsedQuery);
