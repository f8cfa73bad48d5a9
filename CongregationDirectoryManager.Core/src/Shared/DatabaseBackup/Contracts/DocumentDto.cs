/*
 * Immutable record holding one document's metadata, processing outcome, links, tags and pages as
 * init-only values; its strings and lists default to empty rather than null, while optional values
 * stay nullable.
 */
using CongregationDirectoryManager.Core.Features.Documents.Domain;
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;
public sealed record DocumentDto
{
public string Sha256 { get; init; } = "";
public string Title { get; init; } = "";
public string OriginalFileName { get; init; } = "";
public string Extension { get; init; } = "";
public DocumentKind Kind { get; init; }
public bool HasOriginal { get; init; }
public long FileSizeBytes { get; init; }
public int PageCount { get; init; }
public DateOnly? DocumentDate { get; init; }
public string? Notes { get; init; }
public ProcessingStatus Status { get; init; }
public string? ProcessingError { get; init; }
public int? OcrMeanConfidence { get; init; }
public bool ForceOcr { get; init; }
public DateTime? ProcessedAtUtc { get; init; }
/// <summary>
/// Publishers are referenced here by identity hash strings, outsiders by OutsiderRefDto values and
/// facilities by plain strings.
/// </summary>
public IReadOnlyList<string> LinkedPublisherIdentityHashes { get; init; } = [];
public IReadOnlyList<OutsiderRefDto> LinkedOutsiders { get; init; } = [];
public IReadOnlyList<string> LinkedFacilities { get; init; } = [];

/// <summary>
/// These single-link fields sit next to the list fields above; the record neither relates nor
/// validates the two, so both may be set.
/// </summary>
public string? LinkedPublisherIdentityHash { get; init; }
public string? LinkedOutsiderFullName { get; init; }
public DateOnly? LinkedOutsiderRemovalDate { get; init; }

public IReadOnlyList<string> Tags { get; init; } = [];
public IReadOnlyList<DocumentPageDto> Pages { get; init; } = [];
public DateTime CreatedAtUtc { get; init; }
public DateTime UpdatedAtUtc { get; init; }
public bool IsDeleted { get; init; }
public DateTime? DeletedAtUtc { get; init; }
public bool HasFileEntry { get; init; }
}
