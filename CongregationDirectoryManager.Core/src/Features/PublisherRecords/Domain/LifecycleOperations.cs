using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// What <see cref="IPublisherLifecycle.ReactivateAsync"/> reports back: whether the reactivation
/// seeded the fresh year's (empty) cards, or found the active year's card already on file.
/// </summary>
/// <param name="CardSeeded"><c>True</c> when the seed found no S-21 — the reactivated
/// publisher's active year has no card until the carry-forward reads appendix point 7 out of
/// the previous year's.</param>
/// <param name="ActiveYear">The new active congregation year the reactivation seeded.</param>
public sealed record ReactivateResult(bool CardSeeded, int ActiveYear);

/// <summary>
/// One publisher's full initial data for
/// <see cref="IPublisherLifecycle.AddPublisherAsync"/>: the named fields below plus everything
/// the page's inspector shows for the newcomer (S-21-E appendix point 2). An unfilled <c>Hope</c>
/// reads as unbaptized publisher in the writer (S-21_T 110 to 113), exactly as an unticked
/// inspector box does at save time.
/// </summary>
/// <param name="Phone">Optional — blank reads as no number (appendix point 18); E.164
/// validation is the caller's job, as on
/// <see cref="IPublisherLifecycle.CommitCongregationDirectoryAsync"/>.</param>
public sealed record AddPublisherRequest(
    int ActiveYear,
    string PersonName,
    string? DateOfBirth,
    string DateOfBaptism,
    Gender? Gender,
    HopeDesignation? Hope,
    AppointmentType Appointments,
    int? GroupNumber,
    bool IsInactive,
    string? Address,
    string? Phone);
