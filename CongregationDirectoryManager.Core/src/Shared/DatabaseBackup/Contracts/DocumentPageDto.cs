using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>The extracted text of one page of a document.</summary>
public sealed record DocumentPageDto
{
    public int PageNumber { get; init; }
    public string? Label { get; init; }
    public string Text { get; init; } = "";
    public TextSource Source { get; init; }
    public int? Confidence { get; init; }
}
