namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// The intent to add a document: a file plus what to call it, with whom to link it
/// and with which tags.
/// </summary>
public sealed record NewDocument(
    string SourcePath,
    string Title,
    bool KeepOriginal,
    bool ForceOcr,
    IReadOnlyList<string> TagNames,
    IReadOnlyList<LinkTarget> People,
    DateOnly? DocumentDate,
    string? Notes
);
