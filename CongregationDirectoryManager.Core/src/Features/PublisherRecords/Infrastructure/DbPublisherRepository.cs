/*
 * Stores and edits congregation publishers in the database through Entity Framework Core. Reads
 * turn PublisherEntity graphs into domain Publisher values with PublisherMapper, and writes change
 * tracked entities in place. Lookups go by IdentityHash, and each method that reaches the database
 * opens its own context and, for writes, makes one SaveChanges call. Per-year data lives on
 * ServiceYearCardEntity rows, picked by year through FindCard and RequireCard; moves and deletions
 * use the year from IActiveServiceYearProvider. Outside LoadAll, any failure that is not already a
 * PublisherRepositoryException is wrapped into one with a Polish message.
 */
using System.Collections.Immutable;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// Database-backed <see cref="IPublisherRepository"/>: the PublisherRecords feature reads its
/// <see cref="Publisher"/>s from the database and writes edits back to it via
/// <see cref="CdmDbContext"/>. Each method opens its own short-lived context from the factory,
/// so one repository instance can be shared.
/// </summary>
public sealed class DbPublisherRepository : IPublisherRepository
{
    /// <summary>
    /// Source of a new CdmDbContext for every call, so no tracked entity is carried from one method
    /// call to the next.
    /// </summary>
    private readonly IDbContextFactory<CdmDbContext> _factory;
    /// <summary>
    /// The repository keeps no copy of the year; every method that needs it reads ActiveYear when
    /// it runs.
    /// </summary>
    private readonly IActiveServiceYearProvider _activeYearProvider;

    public DbPublisherRepository(
        IDbContextFactory<CdmDbContext> factory,
        IActiveServiceYearProvider activeYearProvider)
    {
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(activeYearProvider);

        _factory = factory;
        _activeYearProvider = activeYearProvider;
    }

    /// <inheritdoc />
    public LoadResult LoadAll(bool includeDeleted = false)
    {
        using CdmDbContext db = _factory.CreateDbContext();

        // The service year the UI is driving (section 0.B) decides, per publisher, which card is
        // the one to surface in Active and how its month rows fold into the list DTOs.
        int activeYear = _activeYearProvider.ActiveYear;

        // AsNoTracking because the entities are only mapped to domain values and never saved back.
        IQueryable<PublisherEntity> publishers = db.Publishers.AsNoTracking();
        // With includeDeleted every query filter is switched off. Otherwise only the filter named
        // CardSoftDelete is dropped, and the other publisher filters stay active.
        publishers = includeDeleted
            ? publishers.IgnoreQueryFilters()
            : publishers.IgnoreQueryFilters(["CardSoftDelete"]);

        // The card filter is the opposite of includeDeleted. The default view keeps a soft-deleted
        // card only if it has a RemovalMonth; the full view keeps every card.
        List<PublisherEntity> entities = LoadGraph(publishers, countedCardsOnly: !includeDeleted).ToList();
        ImmutableArray<Publisher> list = entities
            .Select(e => PublisherMapper.ToDomain(e, activeYear))
            .ToImmutableArray();

        // The failure list is always empty here, and LoadAll has no catch, so any database error
        // reaches the caller unwrapped.
        return new LoadResult(list, ImmutableArray<PublisherLoadFailure>.Empty);
    }

    /// <inheritdoc />
    public Publisher Reload(string publisherKey)
    {
        // A null or empty key throws ArgumentException before the try, so it is not turned into a
        // PublisherRepositoryException.
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        try
        {
            using CdmDbContext db = _factory.CreateDbContext();

            // All query filters are off and every card is loaded, so a publisher can still be
            // reloaded right after SoftDelete or HardDelete of a card.
            PublisherEntity? entity = LoadGraph(
                    db.Publishers.AsNoTracking().IgnoreQueryFilters(),
                    countedCardsOnly: false)
                .FirstOrDefault(p => p.IdentityHash == publisherKey);

            // PublisherNotFoundException is not a PublisherRepositoryException, so the catch
            // filter below wraps it with the read-failure message.
            PublisherEntity found = entity ?? throw new PublisherNotFoundException(publisherKey);
            return PublisherMapper.ToDomain(found, _activeYearProvider.ActiveYear);
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się odczytać głosiciela: " + ex.Message, ex);
        }
    }

    /// <inheritdoc />
    public string SavePersonalInfo(string publisherKey, PersonalInfoEditData data)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);
        ArgumentNullException.ThrowIfNull(data);

        try
        {
            using CdmDbContext db = _factory.CreateDbContext();

            // This is a tracked query, so the property changes below are saved. Default query
            // filters stay on, unlike in Reload and LoadForDeletion. ServiceYear is included
            // because RequireCard compares card years.
            PublisherEntity publisher = db.Publishers
                    .Include(p => p.Cards)
                    .ThenInclude(c => c.ServiceYear)
                    .FirstOrDefault(p => p.IdentityHash == publisherKey)
                ?? throw new PublisherNotFoundException(publisherKey);

            publisher.PersonName = data.PersonName;
            publisher.DateOfBirth = data.DateOfBirth;
            publisher.DateOfBaptism = data.DateOfBaptism;
            publisher.Gender = data.Gender;

            // The key is derived from name, birth date and baptism date. Editing any of them
            // changes it, so callers must use the returned hash from now on, because the old key
            // no longer finds this publisher.
            string newHash = PublisherIdentity.ComputeHash(data.PersonName, data.DateOfBirth, data.DateOfBaptism);
            publisher.IdentityHash = newHash;

            // Re-render the short display form from the new legal name.
            string? folded = S21PdfParser.FoldPersonNameToDisplayName(data.PersonName);
            // When folding gives null, the existing DisplayName is kept and not cleared.
            if (folded is not null)
            {
                publisher.DisplayName = folded;
            }

            publisher.UpdatedAtUtc = DateTime.UtcNow;

            // If the card for data.ServiceYear is missing, RequireCard throws before SaveChanges,
            // so the publisher fields set above are not saved either.
            ServiceYearCardEntity card = RequireCard(publisher, data.ServiceYear);
            card.Hope = data.Hope;
            card.Appointments = data.Appointments;
            card.TotalRemarks = data.TotalRemarks;

            // One SaveChanges writes the publisher and card changes together.
            db.SaveChanges();
            return newHash;
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się zapisać danych głosiciela: " + ex.Message, ex);
        }
    }

    /// <inheritdoc />
    public void SaveMonth(string publisherKey, MonthEditData data)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);
        ArgumentNullException.ThrowIfNull(data);

        try
        {
            using CdmDbContext db = _factory.CreateDbContext();

            // Months is included alongside ServiceYear so that the existing record for the edited
            // month can be found in card.Months.
            PublisherEntity publisher = db.Publishers
                    .Include(p => p.Cards)
                    .ThenInclude(c => c.ServiceYear)
                    .Include(p => p.Cards)
                    .ThenInclude(c => c.Months)
                    .FirstOrDefault(p => p.IdentityHash == publisherKey)
                ?? throw new PublisherNotFoundException(publisherKey);

            ServiceYearCardEntity card = RequireCard(publisher, data.ServiceYear);
            int ordinal = ServiceMonthOrdinal.ToOrdinal(data.Month);
            MonthlyRecordEntity? month = card.Months.FirstOrDefault(m => m.ServiceMonth == ordinal);
            // Upsert: a month that has no row yet gets a new record, which is saved together with
            // the card on SaveChanges.
            if (month is null)
            {
                month = new MonthlyRecordEntity { ServiceMonth = ordinal };
                card.Months.Add(month);
            }

            // Every field is overwritten from data, including AuxiliaryPioneer, so a month edit
            // replaces the whole record rather than merging it.
            month.Participation = data.Participation;
            month.BibleStudies = data.BibleStudies;
            month.AuxiliaryPioneer = data.AuxiliaryPioneer;
            month.Hours = data.Hours;
            month.Remarks = data.Remarks;
            month.OtherActivityHours = data.OtherActivityHours;
            month.OtherActivityDescription = data.OtherActivityDescription;
            month.IllnessDays = data.IllnessDays;
            month.VacationDays = data.VacationDays;

            publisher.UpdatedAtUtc = DateTime.UtcNow;
            db.SaveChanges();
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się zapisać miesiąca: " + ex.Message, ex);
        }
    }

    /// <inheritdoc />
    public void SavePioneerPeriod(string publisherKey, int serviceYear, int? startMonth, int? endMonth)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        try
        {
            using CdmDbContext db = _factory.CreateDbContext();

            PublisherEntity publisher = db.Publishers
                    .Include(p => p.Cards)
                    .ThenInclude(c => c.ServiceYear)
                    .FirstOrDefault(p => p.IdentityHash == publisherKey)
                ?? throw new PublisherNotFoundException(publisherKey);

            ServiceYearCardEntity card = RequireCard(publisher, serviceYear);
            // Both bounds are stored exactly as given; a null clears that bound.
            card.PioneerServiceStartMonth = startMonth;
            card.PioneerServiceEndMonth = endMonth;

            publisher.UpdatedAtUtc = DateTime.UtcNow;
            db.SaveChanges();
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się zapisać okresu służby pioniera: " + ex.Message, ex);
        }
    }

    public void SaveServiceStartMonth(string publisherKey, int serviceYear, int? startMonth)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);
        try
        {
            using CdmDbContext db = _factory.CreateDbContext();
            PublisherEntity publisher = db.Publishers
                    .Include(p => p.Cards)
                    .ThenInclude(c => c.ServiceYear)
                    .FirstOrDefault(p => p.IdentityHash == publisherKey)
                ?? throw new PublisherNotFoundException(publisherKey);

            ServiceYearCardEntity card = RequireCard(publisher, serviceYear);
            // A null startMonth clears the stored start month for that card.
            card.ServiceStartMonth = startMonth;

            publisher.UpdatedAtUtc = DateTime.UtcNow;
            db.SaveChanges();
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się zapisać początku służby: " + ex.Message, ex);
        }
    }

    /// <inheritdoc />
    public void SetAuxiliaryPioneer(string publisherKey, int serviceYear, ServiceMonth month, bool value)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        try
        {
            using CdmDbContext db = _factory.CreateDbContext();

            PublisherEntity publisher = db.Publishers
                    .Include(p => p.Cards)
                    .ThenInclude(c => c.ServiceYear)
                    .Include(p => p.Cards)
                    .ThenInclude(c => c.Months)
                    .FirstOrDefault(p => p.IdentityHash == publisherKey)
                ?? throw new PublisherNotFoundException(publisherKey);

            ServiceYearCardEntity card = RequireCard(publisher, serviceYear);
            int ordinal = ServiceMonthOrdinal.ToOrdinal(month);
            MonthlyRecordEntity? record = card.Months.FirstOrDefault(m => m.ServiceMonth == ordinal);
            if (record is null)
            {
                // With no record and value false there is nothing to change. The method returns
                // before SaveChanges, and UpdatedAtUtc stays as it was.
                if (!value)
                {
                    // Making a non-existent month non-auxiliary is a no-op.
                    return;
                }

                record = new MonthlyRecordEntity { ServiceMonth = ordinal };
                card.Months.Add(record);
            }

            record.AuxiliaryPioneer = value;
            publisher.UpdatedAtUtc = DateTime.UtcNow;
            db.SaveChanges();
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się zapisać pioniera pomocniczego: " + ex.Message, ex);
        }
    }

    /// <inheritdoc />
    public void SetAuxiliaryPioneers(IReadOnlyList<string> publisherKeys, int serviceYear, ServiceMonth month, bool value)
    {
        // A null list throws; an empty list returns at once without opening a context.
        ArgumentNullException.ThrowIfNull(publisherKeys);
        if (publisherKeys.Count == 0)
        {
            return;
        }

        try
        {
            using CdmDbContext db = _factory.CreateDbContext();

            int ordinal = ServiceMonthOrdinal.ToOrdinal(month);
            // One timestamp is shared by every publisher changed in this batch.
            DateTime nowUtc = DateTime.UtcNow;
            foreach (string publisherKey in publisherKeys)
            {
                // Each key is looked up separately in the same context. A missing publisher or
                // card throws before the single SaveChanges, so none of the batch is written.
                PublisherEntity publisher = db.Publishers
                        .Include(p => p.Cards)
                        .ThenInclude(c => c.ServiceYear)
                        .Include(p => p.Cards)
                        .ThenInclude(c => c.Months)
                        .FirstOrDefault(p => p.IdentityHash == publisherKey)
                    ?? throw new PublisherNotFoundException(publisherKey);
                ServiceYearCardEntity card = RequireCard(publisher, serviceYear);
                MonthlyRecordEntity? record = card.Months.FirstOrDefault(m => m.ServiceMonth == ordinal);
                if (record is null)
                {
                    if (!value)
                    {
                        // Making a non-existent month non-auxiliary is a no-op for this row.
                        continue;
                    }

                    record = new MonthlyRecordEntity { ServiceMonth = ordinal };
                    card.Months.Add(record);
                }

                record.AuxiliaryPioneer = value;
                publisher.UpdatedAtUtc = nowUtc;
            }

            // One transaction for the whole batch.
            db.SaveChanges();
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się zapisać pionierów pomocniczych: " + ex.Message, ex);
        }
    }

    /// <inheritdoc />
    public Publisher MovePublisher(string publisherKey, int? targetGroupNumber)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        // The year is read before the try; failures inside are wrapped, but this read is not.
        int activeYear = _activeYearProvider.ActiveYear;

        try
        {
            using CdmDbContext db = _factory.CreateDbContext();

            PublisherEntity publisher = db.Publishers
                    .Include(p => p.Cards)
                    .ThenInclude(c => c.ServiceYear)
                    .FirstOrDefault(p => p.IdentityHash == publisherKey)
                ?? throw new PublisherNotFoundException(publisherKey);

            // Only the active year's card is moved. A missing card throws a
            // PublisherRepositoryException directly, so the catch passes it through unwrapped.
            ServiceYearCardEntity card = publisher.Cards.FirstOrDefault(c => c.ServiceYear.Year == activeYear)
                ?? throw new PublisherRepositoryException(
                    $"Głosiciel nie ma karty na rok służbowy {activeYear}.",
                    new InvalidOperationException("MovePublisher: no card for the active year."));

            // Only the active year's group changes - the card's ServiceGroup pointer.
            card.ServiceGroupId = ResolveGroupId(db, activeYear, targetGroupNumber);
            publisher.UpdatedAtUtc = DateTime.UtcNow;
            db.SaveChanges();
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się przenieść głosiciela: " + ex.Message, ex);
        }

        // Reload runs after the using block, in a fresh context. The returned Publisher shows the
        // saved group; a failure there carries Reload's read message, not the move message.
        return Reload(publisherKey);
    }

    /// <summary>
    /// Turns a group number into a ServiceGroup key within the active year. A null number gives a
    /// null key, so the card gets no group. For example, number 3 matches only the group numbered 3
    /// whose ServiceYear has the active year, and no such group throws.
    /// </summary>
    private static int? ResolveGroupId(CdmDbContext db, int activeYear, int? targetGroupNumber)
    {
        if (targetGroupNumber is null)
        {
            return null;
        }

        int number = targetGroupNumber.Value;
        ServiceGroupEntity group = db.ServiceGroups
                .FirstOrDefault(g => g.ServiceYear.Year == activeYear && g.Number == number)
            ?? throw new PublisherRepositoryException(
                $"Brak grupy {number} w roku służbowym {activeYear}.",
                new InvalidOperationException("MovePublisher: target group number not found for the active year."));

        return group.Id;
    }

    /// <inheritdoc />
    public void SoftDelete(string publisherKey)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        int activeYear = _activeYearProvider.ActiveYear;

        try
        {
            using CdmDbContext db = _factory.CreateDbContext();

            // LoadForDeletion ignores query filters, so an already deleted publisher is still
            // found here.
            PublisherEntity publisher = LoadForDeletion(db, publisherKey);
            DateTime nowUtc = DateTime.UtcNow;

            // Repeating SoftDelete on a deleted publisher writes nothing.
            if (publisher.IsDeleted)
            {
                return;
            }

            if (IsInactive(publisher) || activeYear == 0)
            {
                // An inactive (InactiveCard) publisher, or one with no active year, is deleted as
                // a whole - the card path below would soft delete a card the list query never
                // surfaces, leaving the delete invisible.
                publisher.IsDeleted = true;
                publisher.DeletedAtUtc = nowUtc;
                publisher.UpdatedAtUtc = nowUtc;
                db.SaveChanges();
                return;
            }

            // Only the active year's card is flagged, so cards from other years stay as they are.
            ServiceYearCardEntity card = RequireCard(publisher, activeYear);
            // A card that is already soft-deleted makes the call a no-op.
            if (card.IsDeleted)
            {
                return;
            }

            card.IsDeleted = true;
            card.DeletedAtUtc = nowUtc;
            publisher.UpdatedAtUtc = nowUtc;
            db.SaveChanges();
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się usunąć głosiciela: " + ex.Message, ex);
        }
    }

    /// <inheritdoc />
    public void Restore(string publisherKey)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        int activeYear = _activeYearProvider.ActiveYear;

        try
        {
            using CdmDbContext db = _factory.CreateDbContext();

            // Undoes either level of soft delete. The publisher flag and the active-year card flag
            // are checked independently, so both can be cleared in one call.
            PublisherEntity publisher = LoadForDeletion(db, publisherKey);
            bool changed = false;

            if (publisher.IsDeleted)
            {
                publisher.IsDeleted = false;
                publisher.DeletedAtUtc = null;
                changed = true;
            }

            // With activeYear 0, FindCard returns null, so only the publisher-level flag can be
            // restored.
            ServiceYearCardEntity? card = FindCard(publisher, activeYear);
            if (card is not null && card.IsDeleted)
            {
                card.IsDeleted = false;
                card.DeletedAtUtc = null;
                // RemovalMonth is cleared too. Otherwise LoadGraph's rule would still treat the
                // card as a removed card that is kept for display.
                card.RemovalMonth = null;
                changed = true;
            }

            // Nothing was deleted, so there is no write and UpdatedAtUtc is left as it was.
            if (!changed)
            {
                return;
            }

            publisher.UpdatedAtUtc = DateTime.UtcNow;
            db.SaveChanges();
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się przywrócić głosiciela: " + ex.Message, ex);
        }
    }

    /// <inheritdoc />
    public void HardDelete(string publisherKey)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        int activeYear = _activeYearProvider.ActiveYear;

        try
        {
            using CdmDbContext db = _factory.CreateDbContext();

            PublisherEntity publisher = LoadForDeletion(db, publisherKey);

            // Removing the publisher entity makes this the whole-publisher path, used when
            // SoftDelete set the publisher flag.
            if (publisher.IsDeleted)
            {
                // The preceding soft delete was the publisher-level flag: hard-delete the whole
                // publisher.
                _ = db.Publishers.Remove(publisher);
                db.SaveChanges();
                return;
            }

            ServiceYearCardEntity? card = FindCard(publisher, activeYear);
            // A hard delete needs a soft delete first. Without a soft-deleted active-year card, or
            // with activeYear 0, this throws before anything is removed.
            if (card is null || !card.IsDeleted)
            {
                throw new PublisherRepositoryException(
                    "Trwałe usunięcie jest możliwe tylko po wcześniejszym usunięciu głosiciela (soft delete).",
                    new InvalidOperationException(
                        "HardDelete requires the publisher or their active-year card to be soft-deleted first."));
            }

            // Only the active year's card is removed; earlier years' cards stay.
            _ = db.ServiceYearCards.Remove(card);

            // The publisher goes too when this card was its last and it has no live inactive card.
            // For example, one card with no InactiveCard removes both; cards for two years remove
            // only this card and touch UpdatedAtUtc.
            if (!publisher.Cards.Any(c => !ReferenceEquals(c, card)) && !IsInactive(publisher))
            {
                _ = db.Publishers.Remove(publisher);
            }
            else
            {
                publisher.UpdatedAtUtc = DateTime.UtcNow;
            }

            db.SaveChanges();
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException("Nie udało się trwale usunąć głosiciela: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Builds the read graph shared by LoadAll and Reload. The card filter and the year ordering
    /// are given once in the first Include. The later Include(p =&gt; p.Cards) calls only extend
    /// the same navigation to ServiceGroup and Months.
    /// </summary>
    private static IQueryable<PublisherEntity> LoadGraph(
        IQueryable<PublisherEntity> publishers, bool countedCardsOnly)
    {
        // The default list view keeps soft-deleted cards only when they carry a removal month.
        IQueryable<PublisherEntity> withCards = countedCardsOnly
            ? publishers
                .Include(p => p.Cards
                    .Where(c => !c.IsDeleted || c.RemovalMonth != null)
                    .OrderBy(c => c.ServiceYear.Year))
                .ThenInclude(c => c.ServiceYear)
            : publishers
                .Include(p => p.Cards
                    .OrderBy(c => c.ServiceYear.Year))
                .ThenInclude(c => c.ServiceYear);

        // AsSplitQuery makes EF Core load each included collection with its own SQL query instead
        // of one wide join across cards, months and transfers.
        return withCards
            .Include(p => p.Cards)
            .ThenInclude(c => c.ServiceGroup)
            .Include(p => p.Cards)
            .ThenInclude(c => c.Months)
            .Include(p => p.InactiveCard)
            .ThenInclude(c => c!.Months)
            .Include(p => p.Transfers)
            .AsSplitQuery();
    }

    /// <summary>
    /// All query filters are off so that soft-deleted publishers and cards are visible to the
    /// delete and restore paths. Cards with ServiceYear, and InactiveCard, are loaded because
    /// FindCard and IsInactive read them. The entity is tracked so that flag changes and removals
    /// are saved.
    /// </summary>
    private static PublisherEntity LoadForDeletion(CdmDbContext db, string publisherKey) =>
        db.Publishers
            .IgnoreQueryFilters()
            .Include(p => p.Cards)
            .ThenInclude(c => c.ServiceYear)
            .Include(p => p.InactiveCard)
            .FirstOrDefault(p => p.IdentityHash == publisherKey)
        ?? throw new PublisherNotFoundException(publisherKey);

    /// <summary>
    /// A publisher counts as inactive only while it has an InactiveCard that is not itself
    /// soft-deleted.
    /// </summary>
    private static bool IsInactive(PublisherEntity publisher)
    {
        InactiveCardEntity? inactive = publisher.InactiveCard;
        return inactive is not null && !inactive.IsDeleted;
    }

    /// <summary>
    /// A year of 0 means there is no active year, and gives no card instead of searching.
    /// </summary>
    private static ServiceYearCardEntity? FindCard(PublisherEntity publisher, int serviceYear) =>
        serviceYear == 0
            ? null
            : publisher.Cards.FirstOrDefault(c => c.ServiceYear.Year == serviceYear);

    /// <summary>
    /// Throws a PublisherRepositoryException directly, so callers' catch filters let it through
    /// with this message rather than a generic one.
    /// </summary>
    private static ServiceYearCardEntity RequireCard(PublisherEntity publisher, int serviceYear) =>
        FindCard(publisher, serviceYear)
        ?? throw new PublisherRepositoryException(
            $"Głosiciel nie ma karty na rok służbowy {serviceYear}.",
            new InvalidOperationException("Service-year card not found for save."));

    /// <summary>
    /// Derives from InvalidOperationException, not PublisherRepositoryException. In every method
    /// with a catch it is therefore wrapped before it leaves the class, with that method's message.
    /// </summary>
    private sealed class PublisherNotFoundException : InvalidOperationException
    {
        public PublisherNotFoundException(string key)
            : base("Publisher not found: " + key)
        {
        }
    }
}
