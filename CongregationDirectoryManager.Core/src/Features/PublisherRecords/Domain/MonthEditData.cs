using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// The values for one monthly-entry upsert (Slice 6.3, §3.15.6, pinned 2026-05-30).
/// The Monthly Service Report modal edits all twelve months and would otherwise pass
/// eleven unchanged values for the month it changes, so every value is explicit here
/// and never inferred from the stored row — there is no partial update.
///
/// OtherActivityHours/OtherActivityDescription are the 2026 v10 §3.34 additive
/// pair (both null = absent). IllnessDays/VacationDays are the 2026 v14 §3.38
/// pair, CAPPED 0–30 each (null = absent, 0 = deliberately none). The combined
/// sick+vacation ≤ 30 cap is enforced in the modal VM, NOT here — the modal is
/// the sole caller. All four are optional additive inputs: a caller that does
/// not carry them leaves each null.
/// </summary>
public sealed record MonthEditData(
    int ServiceYear,
    ServiceMonth Month,
    ServiceParticipation Participation,
    string? BibleStudies,
    bool AuxiliaryPioneer,
    int? Hours,
    string? Remarks,
    int? OtherActivityHours = null,
    string? OtherActivityDescription = null,
    int? IllnessDays = null,
    int? VacationDays = null);
