using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>One publisher's S-21 card for one service year, with its monthly records.</summary>
public sealed record ServiceYearCardDto
{
    public string PublisherIdentityHash { get; init; } = "";
    public int Year { get; init; }
    /// <summary>The number of the card's service group in that year; null when it has none.</summary>
    public int? GroupNumber { get; init; }
    public HopeDesignation? Hope { get; init; }
    public AppointmentType Appointments { get; init; }
    public string? TotalRemarks { get; init; }
    public int? PioneerServiceStartMonth { get; init; }
    public int? PioneerServiceEndMonth { get; init; }
    public int? ServiceStartMonth { get; init; }
    public int? ServiceEndMonth { get; init; }
    public int? ServiceResumeMonth { get; init; }
    public int? RemovalMonth { get; init; }
    public S21FormVersion FormVersion { get; init; }
    public int? CorrectedFromYear { get; init; }
    public string? SourcePdfPath { get; init; }
    public IReadOnlyList<MonthlyRecordDto> Months { get; init; } = [];
    public bool IsDeleted { get; init; }
    public DateTime? DeletedAtUtc { get; init; }
}
