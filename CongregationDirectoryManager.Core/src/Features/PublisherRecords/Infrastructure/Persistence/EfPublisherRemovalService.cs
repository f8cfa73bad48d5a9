using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// Removes publishers as a reversible logical archive. It owns its own short-lived DbContexts over the given factory.
/// </summary>
public sealed class EfPublisherRemovalService : IPublisherRemovalService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public EfPublisherRemovalService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    /// <summary>
    /// Shows what a removal would affect: the links it touches and, when a removal month is given for a
    /// service-year card, the later months of that card that still hold entries.
    /// </summary>
    public RemovalPreview Preview(string publisherKey, int serviceYear, int? removalMonth)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);
        return Guarded("Nie udało się sprawdzić skutków usunięcia", () =>
        {
            using var db = _factory.CreateDbContext();
            var publisher = LoadPublisher(db, publisherKey);
            var year = YearCard(publisher, serviceYear);
            // Only months after the removal month that still hold entries are listed, in ascending
            // order. With removalMonth 3, months 4 to 11 with reports are returned. Without a card
            // or month the list is empty.
            var archivalMonths = year is not null && removalMonth is int month
                ? year.Months
                    .Where(m => m.ServiceMonth > month && EfPublisherTransferService.HasEntries(m))
                    .Select(m => m.ServiceMonth)
                    .Order()
                    .ToList()
                : (IReadOnlyList<int>)Array.Empty<int>();
            var links = FindLinks(db, publisher, serviceYear);
            return new RemovalPreview(links.Links, archivalMonths);
        });
    }

    /// <summary>
    /// Archives (logically deletes) the publisher: the whole person when the removal is person-level, otherwise the
    /// card of the given service year together with its removal month; a missing card is refused. The link effects
    /// are applied in the same save.
    /// </summary>
    public void Remove(string publisherKey, int serviceYear, int? removalMonth)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);
        RequireValidMonth(removalMonth);
        Guarded("Nie udało się usunąć głosiciela", () =>
        {
            using var db = _factory.CreateDbContext();
            var publisher = LoadPublisher(db, publisherKey);
            // Removing an archived person again is a no-op, so nothing is saved twice and the
            // original DeletedAtUtc is kept.
            if (publisher.IsDeleted) return;
            var now = DateTime.UtcNow;
            var links = FindLinks(db, publisher, serviceYear);
            if (IsPersonLevel(publisher, serviceYear))
            {
                publisher.IsDeleted = true;
                publisher.DeletedAtUtc = now;
            }
            else
            {
                var year = YearCard(publisher, serviceYear) ?? throw Refused(
                    $"Głosiciel nie ma karty na rok służbowy {serviceYear}.");
                // A card that is already archived is left as it is, so its earlier removal month
                // is not overwritten.
                if (year.IsDeleted) return;
                year.IsDeleted = true;
                year.DeletedAtUtc = now;
                year.RemovalMonth = removalMonth;
            }
            // Link effects are applied to the same context before the one SaveChanges, so the
            // archive and its link changes are stored together or not at all.
            links.Apply(db, now);
            publisher.UpdatedAtUtc = now;
            db.SaveChanges();
        });
    }

    /// <summary>
    /// Finds the links a removal affects. Person-level removal includes the inactive record; otherwise it is included
    /// only when no later, non-deleted service-year card exists.
    /// </summary>
    private static PublisherLinkEffects FindLinks(CdmDbContext db, PublisherEntity publisher, int serviceYear)
    {
        if (IsPersonLevel(publisher, serviceYear))
            return PublisherLinkEffects.Find(db, publisher.Id, fromYear: serviceYear, toYear: null, includeYearless: true);
        // A later live card means this is not the last card, so the inactive record stays out of
        // the link effects. Example: removing 2023 while a 2024 card exists leaves inactive links
        // untouched.
        bool hasLaterCard = publisher.Cards.Any(c => !c.IsDeleted && c.ServiceYear is { } y && y.Year > serviceYear);
        return PublisherLinkEffects.Find(db, publisher.Id, fromYear: serviceYear, toYear: serviceYear, includeYearless: !hasLaterCard);
    }

    /// <summary>
    /// Service year 0 means person-level. With a real year, removal is also person-level while the
    /// publisher still has a non-deleted inactive card, so that card is never left without its
    /// person.
    /// </summary>
    private static bool IsPersonLevel(PublisherEntity publisher, int serviceYear)
        => serviceYear != 0 ? publisher.InactiveCard is { IsDeleted: false } : true;

    /// <summary>
    /// Changes the removal month of a card that was removed in the given service year.
    /// </summary>
    public void SetRemovalMonth(string publisherKey, int serviceYear, int? removalMonth)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);
        RequireValidMonth(removalMonth);
        Guarded("Nie udało się zapisać miesiąca usunięcia", () =>
        {
            using var db = _factory.CreateDbContext();
            var publisher = LoadPublisher(db, publisherKey);
            var year = YearCard(publisher, serviceYear);
            // Only a card archived in this service year can have its month changed. A live or
            // missing card is refused.
            if (year is not { IsDeleted: true }) throw Refused(
                "Miesiąc usunięcia można zmienić tylko u głosiciela usuniętego w tym roku służbowym.");
            year.RemovalMonth = removalMonth;
            publisher.UpdatedAtUtc = DateTime.UtcNow;
            db.SaveChanges();
        });
    }

    private static ServiceYearCardEntity? YearCard(PublisherEntity publisher, int serviceYear)
        => serviceYear != 0 ? publisher.Cards.FirstOrDefault(c => c.ServiceYear is { } y && y.Year == serviceYear) : null;

    /// <summary>
    /// Query filters are ignored so archived publishers and cards still load. Tracking is forced
    /// because the caller changes and saves the entity. Split queries keep the two Cards includes
    /// from multiplying rows.
    /// </summary>
    private static PublisherEntity LoadPublisher(CdmDbContext db, string publisherKey)
        => db.Publishers.IgnoreQueryFilters().AsTracking()
               .Include(p => p.Cards).ThenInclude(c => c.ServiceYear)
               .Include(p => p.Cards).ThenInclude(c => c.Months)
               .Include(p => p.InactiveCard).AsSplitQuery()
               .FirstOrDefault(p => p.IdentityHash == publisherKey)
           ?? throw Refused("Głosiciel nie istnieje: " + publisherKey);

    private static void RequireValidMonth(int? removalMonth)
    {
        // Months are service-month ordinals 0 to 11. Null clears the removal month.
        if (removalMonth is int month && (month < 0 || month > 11))
            throw new ArgumentOutOfRangeException(nameof(removalMonth), removalMonth,
                "Expected a service-month ordinal 0–11 or null.");
    }

    /// <summary>
    /// The same message is also kept as an InvalidOperationException inner exception.
    /// </summary>
    private static PublisherRepositoryException Refused(string message)
        => new(message, new InvalidOperationException(message));

    private static void Guarded(string failure, Action action) => Guarded(failure, () => { action(); return true; });

    /// <summary>
    /// Any failure except a PublisherRepositoryException is wrapped with the given message.
    /// Refusals already carry their own message, so they pass through without being wrapped again.
    /// </summary>
    private static T Guarded<T>(string failure, Func<T> action)
    {
        try { return action(); }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException(failure + ": " + ex.Message, ex);
        }
    }
}
