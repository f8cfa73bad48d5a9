using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// The pre-edit warning for Edit Publisher (Slice 6.2, pinned 2026-05-30):
/// a transfer by date-edit simply clears the current links (a later
/// assignment/group/minutes link to revisit), and a transfer by Activity set to
/// inactive clears the publisher's own. The Edit dialog shows this before the user
/// commits; PublisherService.TransferAsync applies the same clearing.
/// </summary>
/// <param name="IsInactive">True for an Activity set to inactive (not date); the
/// warning then reads the own-link set rather than the revisit set.</param>
/// <param name="LinksToClear">The links the flip removes.</param>
/// <param name="Refusal">Non-null when the publisher cannot be transferred at all —
/// the later-months-with-entries guard (D-025) — with the reason to surface.</param>
public sealed record TransferPreview(
    bool IsInactive,
    IReadOnlyList<TransferLink> LinksToClear,
    IReadOnlyList<ServiceMonthPosition> LaterMonthsWithEntries,
    string? Refusal = null);

/// <summary>One link a transfer will clear (Slice 6.2).</summary>
public sealed record TransferLink(TransferLinkKind Kind, string Subject, int? ServiceYear);
