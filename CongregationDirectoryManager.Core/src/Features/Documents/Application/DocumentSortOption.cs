using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>An entry of the sort picker.</summary>
public sealed record DocumentSortOption(DocumentSortKey Key, string Label);
