using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// Bundles the pre-import customer decisions (directory assignments keyed by the
/// folder's relative path + duplicate resolution picks keyed by pair key) so the
/// import pipeline can apply them uniformly.
/// </summary>
public sealed record ImportDecisions(
    int TargetServiceYear,
    IReadOnlyDictionary<string, DirectoryDecision> Directories,
    IReadOnlyDictionary<string, DuplicateResolution> Duplicates);

/// <summary>
/// A customer's directory pick for one publisher. <see cref="DirectoryKind.Magazine"/> carries
/// an issue <see cref="Number"/>; the other kinds ignore it.
/// </summary>
public sealed record DirectoryDecision(DirectoryKind Kind, int Number);
