namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>Lightweight snapshot of the queue, drawn by the Documents page.</summary>
public sealed record ProcessingSnapshot(
    int? CurrentDocumentId, string? CurrentTitle,
    int CurrentUnit, int CurrentUnitTotal, int QueuedCount);

/// <summary>Queue -> UI notification.</summary>
public sealed record ProcessingEvent(
    ProcessingEventKind Kind, int DocumentId = 0, string? Title = null,
    int Unit = 0, int UnitTotal = 0, int QueuedCount = 0, string? Error = null);

/// <summary>
/// Everything a worker needs to index one document, held as value copies.
/// </summary>
public sealed record IndexableDocument(
    int Id, string Title, string Notes,
    IReadOnlyList<string> Tags, IReadOnlyList<LinkTarget> People,
    DateOnly? DocumentDate, DocumentKind Kind,
    ProcessingStatus Status,
    IReadOnlyList<DocumentPage> Pages);

/// <summary>Health of the read-side Lucene index.</summary>
public sealed record SearchIndexStatus(
    bool IsOpen, bool IsReadOnly, int IndexedDocuments, long SizeBytes, string? Problem);
