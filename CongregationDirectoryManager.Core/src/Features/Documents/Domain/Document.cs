using CongregationDirectoryManager.Core.Features.Tags.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// A stored document, with its extracted text metadata and the people and tags it is
/// linked to.
/// </summary>
public sealed record Document(
    int Id,
    string Title,
    string OriginalFileName,
    string Extension,
    DocumentKind Kind,
    bool HasOriginal,
    string Sha256,
    long FileSizeBytes,
    int PageCount,
    DateOnly? DocumentDate,
    string? Notes,
    ProcessingStatus Status,
    string? ProcessingError,
    int? OcrMeanConfidence,
    bool ForceOcr,
    DateTime? ProcessedAtUtc,
    IReadOnlyList<LinkTarget> People,
    IReadOnlyList<Tag> Tags,
    DateTime CreatedAtUtc,
    DateTime UpdatedAtUtc,
    bool IsDeleted,
    IReadOnlyList<DocumentPage> Pages
)
{
    /// <summary>The <c>Id</c> of the first linked <see cref="LinkTargetKind.Publisher"/>, or <c>null</c>.</summary>
    public int? LinkedPublisherId => FirstPublisher?.Id;

    /// <summary>The <c>DisplayName</c> of the first linked <see cref="LinkTargetKind.Publisher"/>. A subtitle for a search result; <c>null</c> when none is linked.</summary>
    public string? LinkedPublisherName => FirstPublisher?.DisplayName;

    /// <summary>The <c>Id</c> of the first linked <see cref="LinkTargetKind.Outsider"/>, or <c>null</c>.</summary>
    public int? LinkedOutsiderId => FirstOutsider?.Id;

    /// <summary>The <c>DisplayName</c> of the first linked <see cref="LinkTargetKind.Outsider"/>. A subtitle for a search result; <c>null</c> when none is linked.</summary>
    public string? LinkedOutsiderName => FirstOutsider?.DisplayName;

    /// <summary>
    /// "First" follows the order of People as given. The Id and name properties both read this same
    /// entry, so they always describe one person. The list is scanned anew on each access, and an
    /// empty list or one with no publishers gives null.
    /// </summary>
    private LinkTarget? FirstPublisher =>
        People.FirstOrDefault(p => p.Kind == LinkTargetKind.Publisher);

    /// <summary>
    /// The same rule applies to outsiders: list order decides, and it is null when none is linked.
    /// </summary>
    private LinkTarget? FirstOutsider =>
        People.FirstOrDefault(p => p.Kind == LinkTargetKind.Outsider);
}
