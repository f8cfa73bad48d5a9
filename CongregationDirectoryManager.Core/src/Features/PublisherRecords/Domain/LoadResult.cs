using System.Collections.Immutable;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// Result of loading the directory: the publishers that loaded cleanly plus a per-publisher
/// <see cref="Failures"/> list for any that could not be read.
/// </summary>
public sealed record LoadResult(ImmutableArray<Publisher> Publishers,
                                ImmutableArray<PublisherLoadFailure> Failures);
