using System;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

// One DTO per prison table: PrisonAssignments, PrisonInmates and PrisonMonthlyCounts.
// Publisher links travel as PublisherIdentityHash rather than as database ids, so the importer can
// re-resolve the publisher on the receiving device.

public sealed record PrisonAssignmentDto
{
    // Cross-device identity of the assigned publisher, never the INTEGER Id.
    public string PublisherIdentityHash { get; init; }

    // Carried so a publisher the receiving device does not know yet can still be resolved.
    public ExternalPublisherRefDto? ExternalPublisher { get; init; }

    // Permit window: the date travels so an expired permit can still be flagged after a round-trip.
    public DateOnly? PermitValidUntil { get; init; }

    /// <summary>
    /// Whether the assigned publisher coordinates the prison witnessing; kept separate from the
    /// permit so the flag survives even when no expiry date is known.
    /// </summary>
    public bool IsCoordinator { get; init; }

    /// <summary>
    /// Timestamps stay UTC so devices in different time zones compare the same instants.
    /// </summary>
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
}

public sealed record PrisonInmateDto
{
    public string LastName { get; init; } = "";
    public string FirstName { get; init; } = "";
    public Gender? Gender { get; init; }
    public string? Ward { get; init; }
    /// <summary>
    /// Status and State are two separate enums, so both travel independently; StateDate belongs to
    /// State rather than to Status.
    /// </summary>
    public InmateStatus Status { get; init; }
    public InmateState State { get; init; }
    public DateOnly? StateDate { get; init; }

    // The conducting publisher. Nullable because the link is best-effort: the inmate is still saved
    // unlinked when the conductor is not found.
    public string? ConductorPublisherIdentityHash { get; init; }
    /// <summary>
    /// Paired with the hash above so an unknown conductor can still be resolved; when both fail the
    /// inmate keeps no link.
    /// </summary>
    public ExternalPublisherRefDto? ConductorExternalPublisher { get; init; }

    public string? Notes { get; init; }
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
}

public sealed record PrisonMonthlyCountDto
{
    // Natural key: (Service Year, Month). MonthOrdinal is carried instead of the month text so each
    // device derives its own month key.
    public int ServiceYear { get; init; }
    public int MonthOrdinal { get; init; }
    /// <summary>
    /// Raw monthly tallies with no derived totals, so the receiving device recomputes any sums
    /// itself.
    /// </summary>
    public int Interested { get; init; }
    public int Publishers { get; init; }
    public int Baptized { get; init; }

    // The month's report note.
    public string? Note { get; init; }

    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
}
