namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>One stored page (or sheet, slide) of a document with its text.</summary>
public sealed record DocumentPage(int PageNumber, string? Label, string Text, TextSource Source, int? Confidence);
