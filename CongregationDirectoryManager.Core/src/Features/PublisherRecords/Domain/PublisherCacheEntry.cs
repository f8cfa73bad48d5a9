/*
 * Immutable record pairing a Publisher with a file size, UTC write-time ticks and a content hash.
 */
using System.Text.Json.Serialization;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

public sealed record PublisherCacheEntry(
    long FileSize,
    long LastWriteTimeUtcTicks,
    string ContentHash,
    Publisher Publisher);
