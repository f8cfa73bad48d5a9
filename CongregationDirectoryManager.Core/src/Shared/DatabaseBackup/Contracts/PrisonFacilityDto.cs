namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>
/// Backup DTO for <c>PrisonFacilityEntity</c> plus its three child collections:
/// <see cref="Assignments"/>, <see cref="Inmates"/> and <see cref="MonthlyCounts"/>.
/// </summary>
public sealed record PrisonFacilityDto
{
    /// <summary>Facility name; required.</summary>
    public string Name { get; init; } = "";

    /// <summary>Postal address.</summary>
    public string Street { get; init; } = "";
    /// <summary>
    /// A string, so postal codes with leading zeros or letters round-trip unchanged.
    /// </summary>
    public string PostalCode { get; init; } = "";
    public string City { get; init; } = "";

    /// <summary>
    /// The facility's own phone and email, separate from the director's and contact's.
    /// </summary>
    public string Phone { get; init; } = "";
    public string Email { get; init; } = "";

    /// <summary>
    /// Director fields default to empty rather than null, so the null-skipping backup options
    /// always write them.
    /// </summary>
    public string DirectorName { get; init; } = "";
    public string DirectorTitle { get; init; } = "";
    public string DirectorPhone { get; init; } = "";
    public string DirectorEmail { get; init; } = "";

    /// <summary>
    /// Contact person fields, with the same four-field shape as the director fields but independent
    /// of them.
    /// </summary>
    public string ContactName { get; init; } = "";
    public string ContactTitle { get; init; } = "";
    public string ContactPhone { get; init; } = "";
    public string ContactEmail { get; init; } = "";

    /// <summary>Free-text notes.</summary>
    public string Notes { get; init; } = "";

    /// <summary>The facility's assignments.</summary>
    public IReadOnlyList<PrisonAssignmentDto> Assignments { get; init; } = Array.Empty<PrisonAssignmentDto>();

    /// <summary>The facility's inmates.</summary>
    public IReadOnlyList<PrisonInmateDto> Inmates { get; init; } = Array.Empty<PrisonInmateDto>();

    /// <summary>The facility's per-month count history.</summary>
    public IReadOnlyList<PrisonMonthlyCountDto> MonthlyCounts { get; init; } = Array.Empty<PrisonMonthlyCountDto>();

    /// <summary>UTC creation timestamp; restored faithfully so sort-by-date-added survives a round-trip.</summary>
    public DateTime CreatedAtUtc { get; init; }

    /// <summary>UTC last-edit timestamp; restored faithfully.</summary>
    public DateTime UpdatedAtUtc { get; init; }
}
