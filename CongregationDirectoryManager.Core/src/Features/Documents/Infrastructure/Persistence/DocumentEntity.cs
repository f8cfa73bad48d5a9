using System;
using System.Collections.Generic;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Persistence;

/// <summary>
/// One archived document and the metadata that organizers browse and filter on.
/// </summary>
/// <remarks>
/// Soft delete: <see cref="IsDeleted"/> marks the row as being in the recycle bin.
/// </remarks>
public sealed class DocumentEntity
{
    /// <summary>
    /// By EF Core convention this is the key. It stays 0 until SaveChanges, when SQLite assigns the
    /// value.
    /// </summary>
    public int Id { get; set; }
    /// <summary>User-facing title.</summary>
    public string Title { get; set; } = "";
    public DocumentKind Kind { get; set; }
    /// <summary>The file name as imported (e.g. "letter-to-branch.pdf").</summary>
    public string OriginalFileName { get; set; } = "";
    /// <summary>Original extension including the dot, e.g. ".pdf".</summary>
    public string Extension { get; set; } = "";
    public bool HasOriginal { get; set; }
    public long FileSizeBytes { get; set; }
    /// <summary>SHA256 of the archived file.</summary>
    public string Sha256 { get; set; } = "";
    public int PageCount { get; set; }
    /// <summary>
    /// Starts empty rather than null, so pages can be added without a null check. Unless it is
    /// loaded, for example with Include, an empty list does not mean the document has no pages.
    /// </summary>
    public List<DocumentPageEntity> Pages { get; set; } = new();
    public DateOnly? DocumentDate { get; set; }
    public string? Notes { get; set; }
    public ProcessingStatus Status { get; set; }
    /// <summary>Why processing failed.</summary>
    public string? ProcessingError { get; set; }
    public int? OcrMeanConfidence { get; set; }
    /// <summary>The user asked for a full OCR pass on this document.</summary>
    public bool ForceOcr { get; set; }
    public DateTime? ProcessedAtUtc { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
    /// <summary>True when the document is in the recycle bin (soft-deleted).</summary>
    public bool IsDeleted { get; set; }
    public DateTime? DeletedAtUtc { get; set; }
    /// <summary>
    /// The same holds for these link lists: empty unless loaded.
    /// </summary>
    public List<DocumentTagEntity> DocumentTags { get; set; } = new();
    public List<DocumentPublisherEntity> DocumentPublishers { get; set; } = new();
    public List<DocumentOutsiderEntity> DocumentOutsiders { get; set; } = new();
    public List<DocumentFacilityEntity> DocumentFacilities { get; set; } = new();
}
