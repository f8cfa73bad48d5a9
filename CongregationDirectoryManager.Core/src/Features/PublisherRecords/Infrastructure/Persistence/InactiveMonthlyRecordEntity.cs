/*
 * Holds one month of an inactive card's service report, tied to its card through InactiveCardId
 * and removed with it by cascade.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// One row per month within an inactive card.
/// </summary>
public sealed class InactiveMonthlyRecordEntity
{
    public int Id { get; set; }

    public int InactiveCardId { get; set; }

    public InactiveCardEntity InactiveCard { get; set; } = null!;

    /// <summary>
    /// Unique within a card through the index in its configuration, so each month can appear only
    /// once per card.
    /// </summary>
    public int ServiceMonth { get; set; }

    public ServiceParticipation Participation { get; set; }

    public string? BibleStudies { get; set; }

    public bool AuxiliaryPioneer { get; set; }

    public int? Hours { get; set; }

    public string? Remarks { get; set; }

    public int? IllnessDays { get; set; }

    public int? VacationDays { get; set; }

    public int? OtherActivityHours { get; set; }

    public string? OtherActivityDescription { get; set; }
}
