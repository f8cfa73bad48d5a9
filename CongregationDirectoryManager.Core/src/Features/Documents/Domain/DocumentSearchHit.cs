namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>Ein Treffer in der Ergebnisliste — ein Dokument (PDF/Eingang/Fax), nicht einzelne Seiten.</summary>
/// <param name="DocumentId">Die <c>Document</c>-Id des bestbewerteten Textabschnitts.</param>
/// <param name="Score">Der höchste Score aller Treffer in diesem Dokument.</param>
/// <param name="BestUnit">Die Einheitsnummer des bestbewerteten Treffers — der Seitenanker, zu dem
/// gesprungen wird.</param>
/// <param name="BestUnitLabel">Der Anzeigename der Einheit, z.B. "S.2".</param>
/// <param name="Snippet">Die Treffer-/Kontext-Segmente des Abschnitts; enthaltene Wörter sind als
/// <c>IsHit == true</c> markiert.</param>
/// <param name="HitUnitCount">Wie viele Abschnitte dieses Dokuments insgesamt getroffen haben.</param>
public sealed record DocumentSearchHit(
    int DocumentId,
    float Score,
    int BestUnit,
    string BestUnitLabel,
    IReadOnlyList<SnippetSegment> Snippet,
    int HitUnitCount);
