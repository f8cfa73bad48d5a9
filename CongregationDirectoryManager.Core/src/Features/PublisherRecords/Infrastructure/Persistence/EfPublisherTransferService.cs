namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;

using Microsoft.EntityFrameworkCore;

/// <summary>Moving a publisher to another congregation and its undo.</summary>
public sealed class EfPublisherTransferService : IPublisherTransferService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    /// <summary>Builds a service over an explicit context factory.</summary>
    public EfPublisherTransferService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    /// <inheritdoc />
    public TransferPreview Preview(string publisherKey, DateOnly transferDate, ServiceMonthPosition lastServiceMonth)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        // Preview reports a refusal as data instead of throwing, so the caller can show it before
        // confirming.
        return Guarded("Nie udało się sprawdzić skutków transferu", () =>
        {
            using var db = _factory.CreateDbContext();
            var publisher = LoadPublisher(db, publisherKey);
            var effects = FindEffects(db, publisher, transferDate, lastServiceMonth);

            return new TransferPreview(
                IsInactive: IsInactive(publisher),
                LinksToClear: effects.Cleared.Links,
                LaterMonthsWithEntries: effects.LaterMonthsWithEntries,
                Refusal: Refusal(publisher, transferDate, lastServiceMonth));
        });
    }

    /// <inheritdoc />
    public void Transfer(TransferRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentException.ThrowIfNullOrEmpty(request.PublisherKey);
        ArgumentNullException.ThrowIfNull(request.Details);

        Guarded("Nie udało się zapisać transferu", () =>
        {
            using var db = _factory.CreateDbContext();
            var publisher = LoadPublisher(db, request.PublisherKey);
            var last = request.LastServiceMonth;

            // Refusal is checked again on save, because the state may have changed since the
            // preview.
            if (Refusal(publisher, request.TransferDate, last) is { } refusal)
            {
                throw Refused(refusal);
            }

            // Effects are computed BEFORE the local cleanup, so they still see the entries of the cards
            // that are about to change.
            var effects = FindEffects(db, publisher, request.TransferDate, last);
            // No live card for the last month's year means no card gets an end marker. The
            // later-year cleanup below still runs.
            var liveCard = LiveCards(publisher).FirstOrDefault(c => c.ServiceYear.Year == last.ServiceYear);
            var now = DateTime.UtcNow;

            if (liveCard is not null)
            {
                // The card of the last month's year ends at that month.
                liveCard.ServiceEndMonth = last.Ordinal;
            }

            // Remove cards in years past the last month's year. A year holding entries is kept
            // but marked as without service, because "no end marker" reads as open service.
            foreach (var card in LiveCards(publisher).Where(c => c.ServiceYear.Year > last.ServiceYear).ToList())
            {
                // A later year that holds any entry is kept so those entries survive. Only empty
                // later cards are removed.
                if (card.Months.Any(HasEntries))
                {
                    // -1 marks a year as without service. Leaving the marker null would read as
                    // open service, and undoing the transfer looks for exactly -1.
                    card.ServiceEndMonth = -1;
                }
                else
                {
                    db.ServiceYearCards.Remove(card);
                }
            }

            effects.Cleared.Apply(db, now);

            // WasInactive is captured before saving so the list of moved publishers can show the
            // status the publisher had when moved.
            var transfer = new PublisherTransferEntity
            {
                TransferDate = request.TransferDate,
                LastServiceYear = last.ServiceYear,
                LastServiceMonth = last.Ordinal,
                WasInactive = IsInactive(publisher),
                CreatedAtUtc = now,
            };

            publisher.Transfers.Add(transfer);
            ApplyDetails(transfer, request.Details, now);
            publisher.UpdatedAtUtc = now;
            db.SaveChanges();
        });
    }

    /// <inheritdoc />
    public void SaveDetails(string publisherKey, TransferDetails details)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);
        ArgumentNullException.ThrowIfNull(details);

        Guarded("Nie udało się zapisać danych transferu", () =>
        {
            using var db = _factory.CreateDbContext();
            var transfer = RequireOpenTransfer(LoadPublisher(db, publisherKey));

            ApplyDetails(transfer, details, DateTime.UtcNow);
            db.SaveChanges();
        });
    }

    /// <inheritdoc />
    public void UndoTransfer(string publisherKey, int activeYear)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        Guarded("Nie udało się cofnąć transferu", () =>
        {
            using var db = _factory.CreateDbContext();
            var publisher = LoadPublisher(db, publisherKey);
            var transfer = RequireOpenTransfer(publisher);
            var now = DateTime.UtcNow;

            foreach (var card in LiveCards(publisher))
            {
                var year = card.ServiceYear.Year;

                // The final card and every later card marked as without service lose their
                // end marker again.
                if (year == transfer.LastServiceYear || (year > transfer.LastServiceYear && card.ServiceEndMonth == -1))
                {
                    card.ServiceEndMonth = null;
                }
            }

            // The transfer clears the active row — undoing it puts a blank row back for the
            // current year.
            if (!IsInactive(publisher) && activeYear > 0 && !LiveCards(publisher).Any(c => c.ServiceYear.Year == activeYear))
            {
                ReviveOrAddCard(db, publisher, activeYear);
            }

            // Removing the transfer row makes the publisher no longer counted as moved. It is
            // saved together with the card changes.
            db.PublisherTransfers.Remove(transfer);
            publisher.UpdatedAtUtc = now;
            db.SaveChanges();
        });
    }

    /// <inheritdoc />
    public void Return(ReturnRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentException.ThrowIfNullOrEmpty(request.PublisherKey);

        Guarded("Nie udało się zapisać powrotu do zboru", () =>
        {
            using var db = _factory.CreateDbContext();
            var publisher = LoadPublisher(db, request.PublisherKey);
            var transfer = RequireOpenTransfer(publisher);
            var now = DateTime.UtcNow;

            // A return on the transfer date itself is allowed. Only an earlier date is refused.
            if (request.ReturnDate < transfer.TransferDate)
            {
                throw Refused("Data powrotu nie może być wcześniejsza niż data transferu.");
            }

            // An inactive return leaves the cards untouched and records no first month back.
            if (request.AsInactive)
            {
                ReturnAsInactive(publisher, now);
            }
            else
            {
                ReturnAsActive(db, publisher, transfer, request, now);

                // The first month back is recorded only for an active return.
                transfer.ReturnServiceYear = request.FirstServiceMonth.ServiceYear;
                transfer.ReturnServiceMonth = request.FirstServiceMonth.Ordinal;
            }

            transfer.ReturnDate = request.ReturnDate;
            transfer.UpdatedAtUtc = now;
            publisher.UpdatedAtUtc = now;
            db.SaveChanges();
        });
    }

    /// <inheritdoc />
    public IReadOnlyList<TransferredPublisher> ListTransferred()
    {
        using var db = _factory.CreateDbContext();

        return db.PublisherTransfers
            .AsSplitQuery()
            .Include(t => t.Publisher).ThenInclude(p => p.Cards).ThenInclude(c => c.ServiceYear)
            .Where(t => t.ReturnDate == null)
            .ToList()
            .Select(t => new TransferredPublisher(
                t.Publisher.IdentityHash,
                t.PublisherId,
                t.Publisher.DisplayName,
                t.TransferDate,
                new ServiceMonthPosition(t.LastServiceYear, t.LastServiceMonth),
                t.WasInactive,
                new TransferDetails(t.DestinationCongregation, t.SecretaryContact, t.Notes, t.DocumentsSentDate),
                [.. t.Publisher.Cards
                    .Select(c => c.ServiceYear!.Year)
                    .Order()]))
            .OrderBy(t => t.DisplayName, NameCollation.Comparer)
            .ToList();
    }

    /// <inheritdoc />
    public void DeletePermanently(string publisherKey)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);

        Guarded("Nie udało się usunąć głosiciela", () =>
        {
            using var db = _factory.CreateDbContext();
            var publisher = LoadPublisher(db, publisherKey);

            // Only a publisher with an open transfer can be deleted permanently. Any other key is
            // refused before removal.
            RequireOpenTransfer(publisher);

            db.Publishers.Remove(publisher);
            db.SaveChanges();
        });
    }

    /// <summary>Why a transfer must be refused, or <see langword="null"/> when it is allowed.</summary>
    private static string? Refusal(PublisherEntity publisher, DateOnly transferDate, ServiceMonthPosition last)
    {
        // A publisher can have at most one open transfer. Returned transfers stay as history and
        // do not block a new one.
        if (publisher.Transfers.Any(t => t.IsOpen))
        {
            // A second overlapping transfer is NOT supported. Only closed transfers
            // (ReturnDate set) remain as plain history, so only `IsOpen` counts here.
            return "Głosiciel jest już przeniesiony do innego zboru.";
        }

        // A service month ordinal is valid only from 0 to 11. Anything else is refused rather than
        // stored.
        if (last.Ordinal is < 0 or > 11)
        {
            return "Nieprawidłowy ostatni miesiąc służby.";
        }

        // The last month may equal the transfer date's own service month but never lie after it.
        if (last > ServiceMonthPosition.Of(transferDate))
        {
            // A preacher cannot serve in a month after the transfer.
            return "Ostatni miesiąc służby nie może być późniejszy niż data transferu.";
        }

        var card = LiveCards(publisher).FirstOrDefault(c => c.ServiceYear.Year == last.ServiceYear);

        // A resume marker on that year's card means the publisher already moved and returned
        // within that year. A card holds a single end/resume pair, so a second transfer in that
        // year is refused.
        if (card?.ServiceResumeMonth is not null)
        {
            return "Ten głosiciel był już w tym roku służbowym przeniesiony i wrócił. Drugi transfer w tym samym roku nie jest obsługiwany — wybierz ostatni miesiąc w innym roku służbowym.";
        }

        return null;
    }

    private static void ReturnAsActive(
        CdmDbContext db,
        PublisherEntity publisher,
        PublisherTransferEntity transfer,
        ReturnRequest request,
        DateTime now)
    {
        var first = request.FirstServiceMonth;

        if (first.Ordinal is < 0 or > 11)
        {
            throw Refused("Nieprawidłowy pierwszy miesiąc służby.");
        }

        // The first month back must be strictly later than the last month served. The same month
        // is refused.
        if (first <= new ServiceMonthPosition(transfer.LastServiceYear, transfer.LastServiceMonth))
        {
            // The first month back has to be later than the last month of service before the transfer.
            throw Refused("Pierwszy miesiąc służby po powrocie musi być późniejszy niż ostatni miesiąc przed transferem.");
        }

        // The two statuses are exclusive; the inactive card is retired once the publisher is active again.
        if (publisher.InactiveCard is { IsDeleted: false } inactive)
        {
            // Active and inactive are exclusive, so a live inactive card is soft-deleted on an
            // active return.
            inactive.IsDeleted = true;
            inactive.DeletedAtUtc = now;
        }

        var groupId = EfPublisherEditService.ResolveGroupId(db, first.ServiceYear, request.GroupNumber);
        // The card gets fresh service markers: the returned schedule starts at the chosen month, not
        // before it.
        var card = ReviveOrAddCard(db, publisher, first.ServiceYear);
        card.ServiceGroupId = groupId;

        // The resume marker is used only when the card still carries a real end month (0 or more).
        // A null marker or the -1 "without service" marker falls through and resets the card.
        if (first.ServiceYear == transfer.LastServiceYear && card.ServiceEndMonth is >= 0)
        {
            // Same year as the transfer: this row is the final card with its end marker, so the first
            // service month is recorded as the resume marker instead of moving the start marker.
            card.ServiceResumeMonth = first.Ordinal;
        }
        else
        {
            card.ServiceEndMonth = null;
            card.ServiceResumeMonth = null;
            // Ordinal 0 is stored as a null start, so a return in the first month reads as a full
            // service year.
            card.ServiceStartMonth = first.Ordinal == 0 ? null : first.Ordinal;
        }

        // Turning a year back into a service year removes its "without service" status.
        foreach (var markerCard in publisher.Cards.Where(c => c.ServiceYear.Year > first.ServiceYear && c.ServiceEndMonth == -1))
        {
            markerCard.ServiceEndMonth = null;
        }
    }

    private static void ReturnAsInactive(PublisherEntity publisher, DateTime now)
    {
        // An existing inactive card is revived with its months as they were.
        if (publisher.InactiveCard is { } inactive)
        {
            inactive.IsDeleted = false;
            inactive.DeletedAtUtc = null;
            inactive.UpdatedAtUtc = now;

            return;
        }

        // No inactive card exists for this publisher: build one seeded from a surviving card, with blank months.
        var seed = ServiceYearCardSeeder.SelectSeedCard(publisher.Cards, int.MaxValue);
        var created = new InactiveCardEntity
        {
            OriginalYear = seed?.ServiceYear?.Year,
            Hope = seed?.Hope,
            Appointments = seed?.Appointments ?? 0,
            CreatedAtUtc = now,
            UpdatedAtUtc = now,
        };

        EfPublisherEditService.BuildEmptyInactiveMonths(created);
        publisher.InactiveCard = created;
    }

    private static TransferEffects FindEffects(CdmDbContext db, PublisherEntity publisher, DateOnly transferDate, ServiceMonthPosition last)
    {
        // The publisher's links from the transfer's service year on are cleared.
        var cleared = PublisherLinkEffects.Find(db, publisher.Id, ServiceMonthPosition.Of(transferDate).ServiceYear, null, true);
        // Example: with the last month at year 2024, ordinal 5, a card row for 2024 ordinal 7 or
        // any 2025 month with entries is listed. A 2024 ordinal 5 entry is not listed.
        var later = LiveCards(publisher)
            .SelectMany(c => c.Months
                .Where(HasEntries)
                .Select(m => new ServiceMonthPosition(c.ServiceYear.Year, m.ServiceMonth)))
            .Where(position => position > last)
            .Order()
            .ToList();

        return new TransferEffects(cleared, later);
    }

    private static PublisherEntity LoadPublisher(CdmDbContext db, string publisherKey)
    {
        // A transferred publisher has deleted cards, so the global filter would hide the whole row — the
        // transfer is read with `IgnoreQueryFilters`.
        var publisher = db.Publishers
            .IgnoreQueryFilters()
            .Include(p => p.Cards).ThenInclude(c => c.ServiceYear)
            .Include(p => p.Cards).ThenInclude(c => c.Months)
            .Include(p => p.InactiveCard)
            .Include(p => p.Transfers)
            .AsSplitQuery()
            .AsTracking()
            .FirstOrDefault(p => p.IdentityHash == publisherKey);

        // Query filters are ignored when loading, so a soft-deleted publisher is refused here by
        // hand.
        if (publisher is null || publisher.IsDeleted)
        {
            throw Refused("Głosiciel nie istnieje: " + publisherKey);
        }

        return publisher;
    }

    /// <summary>
    /// Cards without a loaded service year are skipped, so their year is never read as null.
    /// </summary>
    /// <summary>
    /// The publisher's card for the year, revived if a transfer or removal had deleted it, or a
    /// new blank one. All cards are looked at, deleted ones included, so a card blanked earlier is
    /// reused rather than duplicated.
    /// </summary>
    private static ServiceYearCardEntity ReviveOrAddCard(CdmDbContext db, PublisherEntity publisher, int year)
    {
        var card = publisher.Cards.FirstOrDefault(c => c.ServiceYear.Year == year);

        if (card is null)
        {
            var seed = ServiceYearCardSeeder.SelectSeedCard(publisher.Cards, year);
            var registryYear = EfPublisherEditService.RequireRegistryYear(db, year);

            card = ServiceYearCardSeeder.BuildEmptyCard(registryYear, seed);

            publisher.Cards.Add(card);
        }

        card.IsDeleted = false;
        card.DeletedAtUtc = null;
        return card;
    }

    private static IEnumerable<ServiceYearCardEntity> LiveCards(PublisherEntity publisher)
        => publisher.Cards.Where(c => !c.IsDeleted && c.ServiceYear is not null);

    private static bool IsInactive(PublisherEntity publisher)
        => publisher.InactiveCard is { IsDeleted: false };

    private static PublisherTransferEntity RequireOpenTransfer(PublisherEntity publisher)
        => publisher.Transfers.FirstOrDefault(t => t.IsOpen)
           ?? throw Refused("Głosiciel nie jest przeniesiony do innego zboru.");

    private static void ApplyDetails(PublisherTransferEntity transfer, TransferDetails details, DateTime now)
    {
        transfer.DestinationCongregation = details.DestinationCongregation.Trim();
        transfer.SecretaryContact = details.SecretaryContact.Trim();
        transfer.Notes = details.Notes.Trim();
        transfer.DocumentsSentDate = details.DocumentsSentDate;
        transfer.UpdatedAtUtc = now;
    }

    /// <summary>A month row that carries anything at all.</summary>
    internal static bool HasEntries(MonthlyRecordEntity month)
        => month.Participation != ServiceParticipation.None
           || month.AuxiliaryPioneer
           || month.Hours != null
           || month.OtherActivityHours != null
           || month.IllnessDays != null
           || month.VacationDays != null
           || !string.IsNullOrWhiteSpace(month.BibleStudies)
           || !string.IsNullOrWhiteSpace(month.Remarks)
           || !string.IsNullOrWhiteSpace(month.OtherActivityDescription);

    /// <summary>
    /// The inner InvalidOperationException carries the same message, so callers inspecting the
    /// inner exception see the reason too.
    /// </summary>
    private static PublisherRepositoryException Refused(string message) => new(message, new InvalidOperationException(message));

    private static void Guarded(string failure, Action action)
        => Guarded(failure, () =>
        {
            action();
            return true;
        });

    private static T Guarded<T>(string failure, Func<T> action)
    {
        try
        {
            return action();
        }
        catch (Exception exception) when (exception is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException(failure + ": " + exception.Message, exception);
        }
    }

    /// <summary>What a confirmed transfer does to already stored data.</summary>
    private sealed record TransferEffects(PublisherLinkEffects Cleared, IReadOnlyList<ServiceMonthPosition> LaterMonthsWithEntries);
}
