/*
 * Collects into a set the ids of publishers with an open transfer, meaning one whose ReturnDate is
 * null; the entity's query filter leaves out soft-deleted publishers.
 */
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>Transfer lookups queried on demand.</summary>
internal static class PublisherTransferQueries
{
    public static HashSet<int> TransferredPublisherIds(this CdmDbContext db) =>
        db.PublisherTransfers.AsNoTracking()
            .Where(t => t.ReturnDate == null)
            .Select(t => t.PublisherId)
            .ToHashSet();
}
