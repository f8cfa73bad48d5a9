using System.ComponentModel.DataAnnotations.Schema;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>One data-bearing page of a year's PGS roster: rows 1–15 are page 1, 16–30 page 2 …</summary>
[Table("ServiceGroups")]
public sealed class ServiceGroupEntity
{
    public int Id { get; set; }

    /// <summary>
    /// A roster page belongs to exactly one service year.
    /// </summary>
    public int ServiceYearId { get; set; }
    public ServiceYearEntity ServiceYear { get; set; } = null!;

    /// <summary>1-based page number within the year (page 1 holds roster rows 1–15).</summary>
    public int Number { get; set; }

    /// <summary>
    /// Nullable, and cleared to null when the overseer's Person is deleted.
    /// </summary>
    public int? OverseerPublisherId { get; set; }
    public PublisherEntity? Overseer { get; set; }

    /// <summary>
    /// Stored for rosters OCR'd before the overseer-only pdf mode; current parses always leave
    /// this null (a pdf assistant appointment is sometimes errant).
    /// </summary>
    public int? AssistantPublisherId { get; set; }
    /// <summary>
    /// Also cleared to null when that Person is deleted.
    /// </summary>
    public PublisherEntity? Assistant { get; set; }

    /// <summary>Relative/absolute path of the source pdf. Persistence-only: not on the domain mirror.</summary>
    public string SourcePath { get; set; } = "";

    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
}
