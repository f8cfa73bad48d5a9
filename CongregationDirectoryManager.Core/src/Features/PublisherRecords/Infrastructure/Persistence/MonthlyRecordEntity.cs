using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// One row per calendar month within a service year card.
/// </summary>
public sealed class MonthlyRecordEntity
{
    public int Id { get; set; }

    /// <summary>
    /// Each row belongs to exactly one service year card.
    /// </summary>
    public int ServiceYearCardId { get; set; }

    public ServiceYearCardEntity ServiceYearCard { get; set; } = null!;

    /// <summary>
    /// Together with the card, this identifies one calendar month of that card's service year.
    /// </summary>
    public int ServiceMonth { get; set; }

    public ServiceParticipation Participation { get; set; }

    public string? BibleStudies { get; set; }

    public bool AuxiliaryPioneer { get; set; }

    /// <summary>
    /// Null means not reported, which is different from zero.
    /// </summary>
    public int? Hours { get; set; }

    public string? Remarks { get; set; }

    /// <summary>Stored separately rather than folded into <see cref="Remarks"/> so the row stays machine-readable.</summary>
    public int? IllnessDays { get; set; }

    /// <summary>Same reasoning as <see cref="IllnessDays"/>.</summary>
    public int? VacationDays { get; set; }

    /// <summary>
    /// Kept separate from Hours for the same reason as the day counts.
    /// </summary>
    public int? OtherActivityHours { get; set; }

    public string? OtherActivityDescription { get; set; }
}
