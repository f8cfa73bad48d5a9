using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>Kartka — one service-year card (totals S11–S20 + 12 monthly records), pdf S-21.</summary>
public sealed class ServiceYearCardEntity
{
    public int Id { get; set; }

    /// <summary>
    /// Together with ServiceYearId this is unique, so a Person has at most one card per year.
    /// </summary>
    public int PublisherId { get; set; }
    public PublisherEntity Publisher { get; set; } = null!;

    public int ServiceYearId { get; set; }
    public ServiceYearEntity ServiceYear { get; set; } = null!;

    public int? ServiceGroupId { get; set; }
    public ServiceGroupEntity? ServiceGroup { get; set; }

    /// <summary>Nullable: legacy pdfs sometimes carry no pioneer/Oversight designation (S17).</summary>
    public HopeDesignation? Hope { get; set; }

    /// <summary>
    /// Stored as an int, so renumbering the enum members would change what existing rows mean.
    /// </summary>
    public AppointmentType Appointments { get; set; }

    /// <summary>S35 — remarks that belong to the card as a whole.</summary>
    public string? TotalRemarks { get; set; }

    /// <summary>
    /// Period gaps, S-21 terms. Pioneering: Start = service month *entered*
    /// the period (previous month for a year start); End = service month that was *last spent*
    /// in it. Regular/Special parallel (Joined/Suspended wording at the call site).
    /// </summary>
    public int? PioneerServiceStartMonth { get; set; }
    public int? PioneerServiceEndMonth { get; set; }
    public int? ServiceStartMonth { get; set; }
    public int? ServiceEndMonth { get; set; }
    /// <summary>
    /// Month values are service-month ordinals, the same scale as MonthlyRecordEntity.ServiceMonth.
    /// </summary>
    public int? ServiceResumeMonth { get; set; }
    /// <summary>
    /// Legacy single-month absence, superseded by the active-card trio above. Raw
    /// input; the counted value is <c>ServiceYearCardPeriods.CountedRemovalMonth</c>.
    /// </summary>
    public int? RemovalMonth { get; set; }

    /// <summary>
    /// Stored as an int; the enum values must stay stable.
    /// </summary>
    public S21FormVersion FormVersion { get; set; }

    /// <summary>
    /// Stamped on the monthly-only correction cards of a year the appointment decision
    /// was carried over from (ServiceYearInheritance). Null everywhere else.
    /// </summary>
    public int? CorrectedFromYear { get; set; }

    /// <summary>
    /// The relative path of the pdf a row was OCR'd from (S-21 or S-55 kartka, or a planning slip).
    /// Manual plan-table entries stay null.
    /// </summary>
    public string? SourcePdfPath { get; set; }

    /// <summary>Per-card Archive visibility (soft delete).</summary>
    public bool IsDeleted { get; set; }

    /// <summary>Set on soft delete, cleared on restore. Display only.</summary>
    public DateTime? DeletedAtUtc { get; set; }

    /// <summary>
    /// Months are deleted with their card; at most one row per month.
    /// </summary>
    public List<MonthlyRecordEntity> Months { get; set; } = new();
}
