namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// What "Create Service Year" did (Slice 6.6, §3.16, pinned 2026-05-30). The tab
/// derives the user-facing message from the outcome — the 6.6 dialog copy is
/// tooling-owned and renders in the single settled language, so Core does not carry
/// it (no DialogMessages T-pair exists for these lines).
/// </summary>
public sealed record CreateServiceYearResult(
    CreateServiceYearOutcome Outcome,
    int Year,
    int CardsCreated);
