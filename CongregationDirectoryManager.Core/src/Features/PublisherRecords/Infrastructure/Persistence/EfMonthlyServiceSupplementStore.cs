/*
 * Stores per-month supplement flags (not submitted, full-time service) for a person identified by
 * a hash, one row per identity hash, service year and month. Each call opens its own short-lived
 * context from the factory, so the store keeps no state between calls. LoadAll reads every row
 * into a snapshot keyed by a composed hash-and-year string, and Get reads one hash and year into a
 * month map. Save inserts, updates or deletes the single row for one month. A default supplement
 * is never stored, so a month with no row reads back as default.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class EfMonthlyServiceSupplementStore : IMonthlyServiceSupplementStore
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public EfMonthlyServiceSupplementStore(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public MonthlySupplementSnapshot LoadAll()
    {
        using CdmDbContext db = _factory.CreateDbContext();
        List<MonthlyServiceSupplementEntity> rows = db.MonthlyServiceSupplements.AsNoTracking().ToList();
        Dictionary<string, IReadOnlyDictionary<ServiceMonth, MonthlySupplement>> byKey = new(StringComparer.Ordinal);
        // Rows are grouped by the same composed key the snapshot uses for lookups, and the ordinal
        // dictionary keeps key matching exact and case-sensitive.
        foreach (var group in rows.GroupBy(r => MonthlySupplementSnapshot.ComposeKey(r.IdentityHash, r.ServiceYear)))
        {
            Dictionary<ServiceMonth, MonthlySupplement> months = [];
            foreach (MonthlyServiceSupplementEntity row in group)
            {
                // The unique index on hash, year and month allows each month at most once per
                // group; the indexer, unlike Add, would keep the last row rather than throw on a
                // repeat.
                months[row.ServiceMonth] = new MonthlySupplement(row.NotSubmitted, row.FullTimeService);
            }
            byKey[group.Key] = months;
        }
        return new MonthlySupplementSnapshot(byKey);
    }

    public IReadOnlyDictionary<ServiceMonth, MonthlySupplement> Get(string identityHash, int serviceYear)
    {
        ArgumentException.ThrowIfNullOrEmpty(identityHash);

        using CdmDbContext db = _factory.CreateDbContext();
        List<MonthlyServiceSupplementEntity> rows = db.MonthlyServiceSupplements
            .AsNoTracking()
            .Where(r => r.IdentityHash == identityHash && r.ServiceYear == serviceYear)
            .ToList();

        Dictionary<ServiceMonth, MonthlySupplement> result = new(rows.Count);
        foreach (MonthlyServiceSupplementEntity row in rows)
        {
            result[row.ServiceMonth] = new MonthlySupplement(row.NotSubmitted, row.FullTimeService);
        }

        return result;
    }

    public void Save(string identityHash, int serviceYear, ServiceMonth month, MonthlySupplement supplement)
    {
        ArgumentException.ThrowIfNullOrEmpty(identityHash);

        using CdmDbContext db = _factory.CreateDbContext();
        // This query is tracked (no AsNoTracking), so the property assignments below are picked up
        // by SaveChanges without an explicit Update call.
        MonthlyServiceSupplementEntity? entity = db.MonthlyServiceSupplements.FirstOrDefault(r =>
            r.IdentityHash == identityHash && r.ServiceYear == serviceYear && r.ServiceMonth == month);

        // A default value means "no row": an existing row is deleted and nothing is written; if no
        // row exists, the call returns without touching the database.
        if (supplement.IsDefault)
        {
            if (entity is not null)
            {
                db.MonthlyServiceSupplements.Remove(entity);
                db.SaveChanges();
            }
            return;
        }

        if (entity is null)
        {
            entity = new MonthlyServiceSupplementEntity
            {
                IdentityHash = identityHash,
                ServiceYear = serviceYear,
                ServiceMonth = month,
            };
            db.MonthlyServiceSupplements.Add(entity);
        }

        entity.NotSubmitted = supplement.NotSubmitted;
        entity.FullTimeService = supplement.FullTimeService;
        // The timestamp is refreshed on every non-default save, even when both flags are
        // unchanged.
        entity.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }
}
