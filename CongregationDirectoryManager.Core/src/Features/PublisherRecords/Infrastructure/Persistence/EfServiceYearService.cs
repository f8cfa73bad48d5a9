/*
 * Lists the visible service years and creates a new one. Creating a year also gives a blank card
 * for that year to every non-deleted publisher who lacks one. Each method opens its own
 * short-lived context from the factory and disposes it on return. CreateYear loads all service
 * year rows, including soft-deleted ones, so a deleted year is revived instead of being inserted
 * twice. A year that already exists and is live returns AlreadyExists with zero seeded and writes
 * nothing. Otherwise the year row, the schedule carry-forward and all new cards are committed
 * together by the single SaveChanges at the end.
 */
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

public sealed class EfServiceYearService : IServiceYearService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public EfServiceYearService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public IReadOnlyList<int> ListYears()
    {
        using var db = _factory.CreateDbContext();

        // Years pass the entity's visibility selector and come back as bare numbers, highest
        // first, for example 2025, 2024, 2023.
        return db.ServiceYears
            .Where(ServiceYearEntity.SelectorVisible)
            .Select(y => y.Year)
            .OrderByDescending(y => y)
            .ToList();
    }

    public CreateServiceYearResult CreateYear(int year)
    {
        using var db = _factory.CreateDbContext();
        var now = DateTime.UtcNow;

        // --- service year row (restore or insert) ---
        var allYears = db.ServiceYears
            .IgnoreQueryFilters()
            .ToList();
        // Query filters are bypassed above, so a soft-deleted row for this year is found here and
        // restored below rather than duplicated.
        var existing = allYears.FirstOrDefault(y => y.Year == year);

        if (existing is not null && !existing.IsDeleted)
        {
            return new CreateServiceYearResult(CreateServiceYearOutcome.AlreadyExists, year, 0);
        }

        var yearEntity = existing ?? new ServiceYearEntity
        {
            Year = year,
            Origin = ServiceYearOrigin.Manual,
            CreatedAtUtc = now,
        };

        if (existing is null)
        {
            db.ServiceYears.Add(yearEntity);
        }
        else if (existing.IsDeleted)
        {
            existing.IsDeleted = false;
            existing.DeletedAtUtc = null;
        }

        // Runs after the year row is added or restored, and gets every loaded year row, deleted
        // ones included.
        MeetingScheduleSeeder.CarryForward(yearEntity, allYears);

        // --- seed a ServiceYearCard for each publisher missing one ---
        var publishers = db.Publishers
            .IgnoreQueryFilters()
            .Where(p => !p.IsDeleted)
            .Include(p => p.Cards)
                .ThenInclude(c => c.ServiceYear)
            .Include(p => p.Transfers)
            .ToList();

        var seeded = 0;
        // Publishers were loaded with query filters off, so deleted ones are dropped by the
        // explicit IsDeleted check; cards with their years and transfers are loaded eagerly for
        // the checks below.
        foreach (var pub in publishers)
        {
            var alreadyLinked = pub.Cards.Any(c => c.ServiceYear is not null && c.ServiceYear.Year == year);
            if (alreadyLinked)
            {
                continue;
            }

            // An open transfer skips only later years: with LastServiceYear 2024, creating 2025
            // seeds nothing, while 2024 would still be seeded.
            var transferredOut = pub.Transfers.Any(t => t.IsOpen && year > t.LastServiceYear);
            if (transferredOut)
            {
                continue;
            }

            var seedCard = ServiceYearCardSeeder.SelectSeedCard(pub.Cards, year);
            // Added through the tracked publisher's collection, so SaveChanges inserts it linked
            // to this publisher and year.
            pub.Cards.Add(ServiceYearCardSeeder.BuildEmptyCard(yearEntity, seedCard));
            pub.UpdatedAtUtc = now;
            seeded++;
        }

        db.SaveChanges();
        return new CreateServiceYearResult(CreateServiceYearOutcome.Created, year, seeded);
    }
}
