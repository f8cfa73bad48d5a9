using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>An entry of the kind filter; a null kind is "all kinds".</summary>
public sealed record DocumentKindOption(DocumentKind? Kind, string Label);
