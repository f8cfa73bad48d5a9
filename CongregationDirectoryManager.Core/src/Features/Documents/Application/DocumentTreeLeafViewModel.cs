namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>A document under a tag node of the tree layout.</summary>
public sealed class DocumentTreeLeafViewModel(DocumentRowViewModel document)
{
    public DocumentRowViewModel Document { get; } = document;
}
