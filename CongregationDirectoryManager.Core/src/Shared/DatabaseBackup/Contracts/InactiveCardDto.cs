/*
 * Immutable record holding one card's values as init-only properties, keyed by a publisher
 * identity hash, with monthly entries nested as a read-only list.
 */
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

public sealed record InactiveCardDto
{
    public string PublisherIdentityHash { get; init; } = "";
    public int? OriginalYear { get; init; }
    public JwPdfManagement.Documents.S21.HopeDesignation? Hope { get; init; }
    public JwPdfManagement.Documents.S21.AppointmentType Appointments { get; init; }
    public string? TotalRemarks { get; init; }
    public JwPdfManagement.Documents.S21.S21FormVersion FormVersion { get; init; }
    public string? SourcePdfPath { get; init; }
    /// <summary>
    /// Starts as an empty array, so an unset list reads as empty rather than null.
    /// </summary>
    public IReadOnlyList<MonthlyRecordDto> Months { get; init; } = Array.Empty<MonthlyRecordDto>();
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
    public bool IsDeleted { get; init; }
    public DateTime? DeletedAtUtc { get; init; }
}
