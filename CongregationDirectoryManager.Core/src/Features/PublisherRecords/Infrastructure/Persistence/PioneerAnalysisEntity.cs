/*
 * Holds one pioneer's review for one service year: two circumstance flags, an optional status
 * override, and the date and notes of a help conversation.
 */
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// Per service year review notes for one pioneer.
/// </summary>
public sealed class PioneerAnalysisEntity
{
    public int Id { get; set; }

    public int ServiceYearId { get; set; }

    public ServiceYearEntity ServiceYear { get; set; } = null!;

    public int PublisherId { get; set; }

    public PublisherEntity Publisher { get; set; } = null!;

    public bool SpecialConsideration { get; set; }

    public bool LimitedCircumstances { get; set; }

    /// <summary>
    /// Null means no override is set; the configuration stores it as a nullable integer.
    /// </summary>
    public PioneerAnalysisStatus? StatusOverride { get; set; }

    public DateTime? HelpConversationDate { get; set; }

    public string? HelpConversationNotes { get; set; }

    public DateTime CreatedAtUtc { get; set; }

    public DateTime UpdatedAtUtc { get; set; }
}
