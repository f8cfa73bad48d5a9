// The document files name Tag both through this namespace and without a using.
global using CongregationDirectoryManager.Core.Features.Tags.Domain;

namespace CongregationDirectoryManager.Core.Features.Tags.Domain;

/// <summary>A document tag: its name and its chip colour (null for none).</summary>
public sealed record Tag(int Id, string Name, string? Color);
