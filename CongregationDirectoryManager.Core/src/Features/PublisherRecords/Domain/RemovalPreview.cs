using System.Collections.Immutable;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// What a publisher removal would clear or merely leave behind.
/// <para>
/// <see cref="LinksToClear"/> — transfer links involving the publisher that the removal would clear.
/// </para>
/// <para>
/// <see cref="LaterMonthsWithEntries"/> — later months that still hold this publisher's service record,
/// which removal leaves in place.
/// </para>
/// </summary>
public sealed record RemovalPreview(
    IReadOnlyList<TransferLink> LinksToClear,
    IReadOnlyList<int> LaterMonthsWithEntries);
