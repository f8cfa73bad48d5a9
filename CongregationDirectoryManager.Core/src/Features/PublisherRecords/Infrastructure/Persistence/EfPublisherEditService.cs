using Microsoft.EntityFrameworkCore;
using JwPdfManagement.Documents.S21;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// EF Core implementation of <see cref="IPublisherEditService"/>. Persists a brand-new
/// publisher (identity fields + phone + year card, or a single inactive card),
/// year-card additions and active↔inactive transitions.<para/>
///
/// Every read deliberately bypasses the query filters
/// (<c>.IgnoreQueryFilters()</c>): a duplicate or a soft-deleted card must be visible
/// to these flows. Writes commit through SaveChanges in the same change set as the
/// cards they create, so a failure leaves no half-built publisher.
/// </summary>
public sealed class EfPublisherEditService : IPublisherEditService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly TimeProvider _timeProvider;

    public EfPublisherEditService(
        IDbContextFactory<CdmDbContext> factory,
        TimeProvider? timeProvider = null)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
        // Without a TimeProvider the system clock is used; it drives only the default service
        // start month.
        _timeProvider = timeProvider ?? TimeProvider.System;
    }

    public AddPublisherResult AddPublisher(AddPublisherRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentException.ThrowIfNullOrWhiteSpace(request.PersonName);

        // The name is normalised before hashing so the identity matches stored records.
        var normalizedName = PublisherIdentity.NormalisePersonNameForStorage(request.PersonName);
        var identityHash = PublisherIdentity.ComputeHash(
            normalizedName, request.DateOfBirth, request.DateOfBaptism);

        using var db = _factory.CreateDbContext();

        // The match is by identity hash across deleted publishers too, so re-adding a removed
        // person reports the existing record instead of inserting a second row with the same hash.
        var existing = db.Publishers.IgnoreQueryFilters()
            .Include(p => p.Cards).ThenInclude(c => c.ServiceYear)
            .FirstOrDefault(p => p.IdentityHash == identityHash);

        if (existing is not null)
        {
            var hasActiveCardForYear = request.ActiveYear > 0
                && existing.Cards.Any(c => !c.IsDeleted && c.ServiceYear?.Year == request.ActiveYear);
            return new AddPublisherResult(
                existing.IsDeleted || (request.ActiveYear > 0 && !hasActiveCardForYear)
                    ? AddPublisherOutcome.ExistingInactive
                    : AddPublisherOutcome.ExistingActive,
                existing.IdentityHash,
                existing.DisplayName);
        }

        // One timestamp is shared by the publisher and its inactive card so their created and
        // updated times match exactly.
        var now = DateTime.UtcNow;
        var entity = new PublisherEntity
        {
            IdentityHash = identityHash,
            // Fold the S-21 name to human reading order for the displayed name; a name
            // that cannot be folded is stored verbatim, just trimmed.
            DisplayName = S21PdfParser.FoldPersonNameToDisplayName(normalizedName)
                          ?? request.PersonName.Trim(),
            PersonName = normalizedName,
            DateOfBirth = request.DateOfBirth,
            DateOfBaptism = request.DateOfBaptism,
            Gender = request.Gender,
            Address = request.Address ?? string.Empty,
            CreatedAtUtc = now,
            UpdatedAtUtc = now,
        };

        // A blank or whitespace phone adds no phone row; any other value is stored in normalised
        // form.
        if (!string.IsNullOrWhiteSpace(request.Phone))
        {
            entity.Phones.Add(new ContactPhoneEntity
            {
                Value = PhoneNumberFormatting.Normalize(request.Phone),
            });
        }

        // An inactive add creates only the inactive card; the year is kept as OriginalYear and no
        // service-year card or group is created.
        if (request.IsInactive)
        {
            entity.InactiveCard = new InactiveCardEntity
            {
                OriginalYear = request.ActiveYear > 0 ? request.ActiveYear : null,
                Hope = request.Hope,
                Appointments = request.Appointments,
                CreatedAtUtc = now,
                UpdatedAtUtc = now,
            };
            // A new inactive publisher gets the full set of empty months at once so every service
            // month has a row to edit.
            BuildEmptyInactiveMonths(entity.InactiveCard);
        }
        else if (request.ActiveYear > 0)
        {
            // The registry year is required before a card is built, so a year missing from the
            // registry fails the whole add and saves no publisher.
            var registryYear = RequireRegistryYear(db, request.ActiveYear);
            var groupId = ResolveGroupId(db, request.ActiveYear, request.GroupNumber);

            var card = ServiceYearCardSeeder.BuildEmptyCard(registryYear, seed: null);
            card.Hope = request.Hope;
            card.Appointments = request.Appointments;
            card.ServiceGroupId = groupId;
            // The service start month comes from today's local date through the injected
            // TimeProvider, so tests can fix the date.
            card.ServiceStartMonth = DefaultServiceStartToday(request.ActiveYear);

            entity.Cards.Add(card);
        }

        db.Publishers.Add(entity);
        // The publisher, its phone and its card are inserted in one SaveChanges, so a failure
        // leaves none of them behind.
        db.SaveChanges();
        return new AddPublisherResult(AddPublisherOutcome.Created, identityHash);
    }

    public bool AddYearCard(string publisherKey, int year)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        try
        {
            using var db = _factory.CreateDbContext();

            // load(IgnoreQueryFilters) — may need to resurrect a soft-deleted card.
            PublisherEntity publisher = db.Publishers.IgnoreQueryFilters()
                .Include(p => p.Cards).ThenInclude(c => c.ServiceYear)
                .FirstOrDefault(p => p.IdentityHash == publisherKey)
                ?? throw NotFound(publisherKey);

            // The lookup includes tombstoned cards because the query filters are bypassed, which
            // is what lets a removed year be told apart from a missing one.
            var existing = publisher.Cards.FirstOrDefault(c => c.ServiceYear?.Year == year);
            if (existing is not null)
            {
                if (!existing.IsDeleted)
                {
                    // False means "nothing changed", not failure; the caller gets no exception for
                    // a year that is already live.
                    return false;   // the year already has a live card
                }

                // The same year returns: resurrect the tombstone instead of duplicating
                // a card.
                existing.IsDeleted = false;
                existing.DeletedAtUtc = null;
                publisher.UpdatedAtUtc = DateTime.UtcNow;
                db.SaveChanges();
                return true;
            }

            // build(registry, seed) — a new year's card seeded from an earlier card.
            var registryYear = RequireRegistryYear(db, year);
            var seed = ServiceYearCardSeeder.SelectSeedCard(publisher.Cards, year);
            publisher.Cards.Add(ServiceYearCardSeeder.BuildEmptyCard(registryYear, seed));
            publisher.UpdatedAtUtc = DateTime.UtcNow;

            db.SaveChanges();
            return true;
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException(
                $"Nie udało się dodać karty roku {year}: {ex.Message}", ex);
        }
    }

    public void MoveToInactive(string publisherKey)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        try
        {
            using var db = _factory.CreateDbContext();

            PublisherEntity publisher = db.Publishers.IgnoreQueryFilters()
                .Include(p => p.Cards).ThenInclude(c => c.ServiceYear)
                .Include(p => p.InactiveCard)
                .FirstOrDefault(p => p.IdentityHash == publisherKey)
                ?? throw NotFound(publisherKey);

            var now = DateTime.UtcNow;

            // The latest card seeds the inactive record's year, hope and appointments.
            var seed = ServiceYearCardSeeder.SelectSeedCard(publisher.Cards, int.MaxValue);

            // Create-or-resurrect — a never-inactive publisher has no card, and silently
            // returning would lie to the caller; a soft-deleted one keeps its history.
            var inactive = publisher.InactiveCard ?? new InactiveCardEntity { CreatedAtUtc = now };
            if (publisher.InactiveCard is null)
            {
                publisher.InactiveCard = inactive;
                BuildEmptyInactiveMonths(inactive);
            }
            else
            {
                inactive.IsDeleted = false;
                inactive.DeletedAtUtc = null;
            }

            // These fields are overwritten on every move, including a resurrection, so the
            // inactive record always reflects the latest card rather than the state at its first
            // creation.
            inactive.OriginalYear = seed?.ServiceYear?.Year;
            inactive.Hope = seed?.Hope;
            inactive.Appointments = seed?.Appointments ?? default(AppointmentType);
            inactive.TotalRemarks = null;
            inactive.UpdatedAtUtc = now;

            publisher.UpdatedAtUtc = now;
            db.SaveChanges();
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException(
                "Nie udało się przenieść głosiciela do nieczynnych: " + ex.Message, ex);
        }
    }

    public ReactivateResult ReactivatePublisher(
        string publisherKey, int? targetGroupNumber, int activeYear)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        try
        {
            using var db = _factory.CreateDbContext();

            PublisherEntity publisher = db.Publishers.IgnoreQueryFilters()
                .Include(p => p.Cards).ThenInclude(c => c.ServiceYear)
                .Include(p => p.InactiveCard)
                .FirstOrDefault(p => p.IdentityHash == publisherKey)
                ?? throw NotFound(publisherKey);

            var now = DateTime.UtcNow;

            // Read the inactive record before tombstoning it — its hope and appointments
            // seed a fresh card when no earlier card exists.
            var hope = publisher.InactiveCard?.Hope;
            var appointments = publisher.InactiveCard?.Appointments ?? default(AppointmentType);

            // Tombstone rather than remove the inactive record so MoveToInactive can later
            // resurrect it with its months intact; the hope and appointments were already copied
            // above.
            if (publisher.InactiveCard is { } inactiveCard)
            {
                inactiveCard.IsDeleted = true;
                inactiveCard.DeletedAtUtc = now;
            }

            publisher.UpdatedAtUtc = now;

            // An active year of zero means "reactivate without placement": the inactive record is
            // still tombstoned and saved, but no group is resolved and no card is touched.
            if (activeYear == 0)        // no service-year placement → no card yet, valid
            {
                db.SaveChanges();
                return new ReactivateResult(CardSeeded: false, ActiveYear: 0);
            }

            // The group is resolved before any card work so a missing group number throws before
            // anything is saved; the catch filter lets that PublisherRepositoryException pass
            // through unwrapped.
            var groupId = ResolveGroupId(db, activeYear, targetGroupNumber);

            // A year whose card once existed resurrects with the target group; otherwise
            // a new card is built.
            var existing = publisher.Cards.FirstOrDefault(c => c.ServiceYear?.Year == activeYear);
            // A card for the year that exists, live or tombstoned, is reused and moved to the
            // target group, so the publisher never gets two cards for one service year.
            if (existing is not null)
            {
                existing.IsDeleted = false;
                existing.DeletedAtUtc = null;
                existing.ServiceGroupId = groupId;
                db.SaveChanges();
                return new ReactivateResult(CardSeeded: false, ActiveYear: activeYear);
            }

            var registryYear = RequireRegistryYear(db, activeYear);
            var seed = ServiceYearCardSeeder.SelectSeedCard(publisher.Cards, activeYear);
            var card = ServiceYearCardSeeder.BuildEmptyCard(registryYear, seed);
            // A seed card already supplies hope and appointments; the inactive record's values
            // fill in only when there is no earlier card.
            if (seed is null)           // inherit from the inactive record
            {
                card.Hope = hope;
                card.Appointments = appointments;
            }
            card.ServiceGroupId = groupId;
            card.ServiceStartMonth = DefaultServiceStartToday(activeYear);

            publisher.Cards.Add(card);
            db.SaveChanges();
            return new ReactivateResult(CardSeeded: true, ActiveYear: activeYear);
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException(
                "Nie udało się reaktywować głosiciela: " + ex.Message, ex);
        }
    }

    // The default service start for a new card: derived from today's local date for
    // the card's service year.
    private int? DefaultServiceStartToday(int serviceYear) =>
        ServiceMonthCalendar.DefaultServiceStart(
            _timeProvider.GetLocalNow().Date, serviceYear);

    /// <summary>
    /// Resolves a selector-visible year registry row for card creation; a missing row
    /// fails instead of being created. A row the user had soft-deleted is resurrected.
    /// </summary>
    internal static ServiceYearEntity RequireRegistryYear(CdmDbContext db, int year)
    {
        // Filters are bypassed so a soft-deleted registry row can still be found and resurrected
        // below; SelectorVisible still limits which rows qualify, and a missing row throws instead
        // of being created.
        var registryYear = db.ServiceYears.IgnoreQueryFilters()
            .Where(ServiceYearEntity.SelectorVisible)
            .FirstOrDefault(y => y.Year == year)
            ?? throw new PublisherRepositoryException(
                $"Brak roku służbowego {year} w rejestrze.",
                new InvalidOperationException(
                    "Service-year registry row missing or not selector-visible."));

        // The resurrection is only tracked here; it is saved by the caller's SaveChanges together
        // with the card that needs the year.
        if (registryYear.IsDeleted)
        {
            registryYear.IsDeleted = false;
            registryYear.DeletedAtUtc = null;
        }

        return registryYear;
    }

    // null → ungrouped; the number resolves within the exact active year.
    internal static int? ResolveGroupId(CdmDbContext db, int activeYear, int? targetGroupNumber)
    {
        if (!targetGroupNumber.HasValue)
        {
            return null;
        }

        // The match requires both the year and the number, so the same group number in another
        // year is never picked up. A number with no match throws, and the caller saves nothing.
        return (db.ServiceGroups
            .FirstOrDefault(g => g.ServiceYear.Year == activeYear && g.Number == targetGroupNumber.Value)
            ?? throw new PublisherRepositoryException(
                $"Brak grupy {targetGroupNumber.Value} w roku służbowym {activeYear}.",
                new InvalidOperationException(
                    "Target group number not found for the active year."))).Id;
    }

    internal static void BuildEmptyInactiveMonths(InactiveCardEntity card)
    {
        // One empty record per service month.
        for (int month = 0; month < ServiceMonthNames.All.Length; month++)
        {
            card.Months.Add(new InactiveMonthlyRecordEntity
            {
                ServiceMonth = month,
                Participation = ServiceParticipation.None,
                BibleStudies = null,
                AuxiliaryPioneer = false,
                Hours = null,
                Remarks = null,
            });
        }
    }

    private static PublisherRepositoryException NotFound(string publisherKey) =>
        new("Głosiciel nie istnieje: " + publisherKey,
            new InvalidOperationException("Publisher not found."));
}
