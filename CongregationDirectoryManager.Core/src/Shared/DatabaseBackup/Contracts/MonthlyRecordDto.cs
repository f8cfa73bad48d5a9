/*
 * Holds one month's service-record values as an immutable record whose init-only properties are
 * fixed at creation and which compares by value.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>Per-month service-record row.</summary>
public sealed record MonthlyRecordDto
{
    public int ServiceMonth { get; init; }
    public ServiceParticipation Participation { get; init; }
    /// <summary>
    /// Stored as text rather than a number.
    /// </summary>
    public string? BibleStudies { get; init; }
    public bool AuxiliaryPioneer { get; init; }
    /// <summary>
    /// Nullable counts keep an absent value distinct from zero.
    /// </summary>
    public int? Hours { get; init; }
    public string? Remarks { get; init; }
    public int? IllnessDays { get; init; }
    public int? VacationDays { get; init; }
    public int? OtherActivityHours { get; init; }
    public string? OtherActivityDescription { get; init; }
}
