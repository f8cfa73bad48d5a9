namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>
/// A publisher with contact data and transfers. Other rows refer to the publisher by
/// <see cref="IdentityHash"/>, never by id.
/// </summary>
public sealed record PublisherDto
{
    public string IdentityHash { get; init; } = "";
    public string? PersonName { get; init; }
    public string DisplayName { get; init; } = "";
    public string? DateOfBirth { get; init; }
    public string? DateOfBaptism { get; init; }
    public JwPdfManagement.Documents.S21.Gender? Gender { get; init; }
    public string Address { get; init; } = "";
    public IReadOnlyList<string> Phones { get; init; } = [];
    public IReadOnlyList<string> Emails { get; init; } = [];
    public IReadOnlyList<EmergencyContactDto> EmergencyContacts { get; init; } = [];
    public IReadOnlyList<PublisherTransferDto> Transfers { get; init; } = [];
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
    public bool IsDeleted { get; init; }
    public DateTime? DeletedAtUtc { get; init; }
}
