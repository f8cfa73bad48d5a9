/*
 * Imports S-21 PDF sheets that belong to one person into publisher records, in two phases.
 * Scanning parses each path and records failing files without stopping. It then sorts the sheets
 * by service year and refuses sheets that disagree about the person. Finally it looks for an exact
 * identity-hash match or same-name candidates among all publishers, deleted ones included. The
 * returned session, together with the caller's decisions, goes either to Project, which applies
 * the changes to a fresh context and discards them, or to Commit, which applies and saves them.
 * Both go through Apply, which resolves or creates the publisher, adds or revives one card per
 * sheet year, and fills only empty months.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared.Persistence;
using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// Implements <see cref="IPublisherS21ImportService"/>. Each call opens its own
/// DbContext (via the registered factory). Scan() reads without tracking, so nothing
/// it returns is tied to a disposed context.
/// </summary>
public sealed class PublisherS21ImportService : IPublisherS21ImportService
{
    /// <summary>
    /// Each public operation creates and disposes its own context from this factory, so a session
    /// produced by a scan can be projected or committed later without a live context.
    /// </summary>
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public PublisherS21ImportService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public Task<PublisherS21ScanResult> ScanAsync(
        IReadOnlyList<string> pdfPaths,
        int activeYear,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(pdfPaths);
        // ScanCore runs to completion before the task is created. Parsing is therefore
        // synchronous, and its exceptions, cancellation included, are thrown from this call
        // instead of through the returned task.
        return Task.FromResult(ScanCore(pdfPaths, activeYear, cancellationToken));
    }

    private PublisherS21ScanResult ScanCore(
        IReadOnlyList<string> pdfPaths, int activeYear, CancellationToken cancellationToken)
    {
        var parsed = new List<ParsedPublisher>();
        var failures = new List<PublisherLoadFailure>();

        foreach (var path in pdfPaths)
        {
            // Cancellation is only checked between files; a file already being parsed is finished
            // first.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                // The second argument is the file's directory, falling back to the path itself
                // when GetDirectoryName returns null.
                parsed.Add(S21PdfParser.Parse(path, Path.GetDirectoryName(path) ?? path));
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // A file that fails to parse becomes a failure entry and the loop moves on. The
                // filter above keeps cancellation out of this catch, so it still ends the scan.
                failures.Add(new PublisherLoadFailure(path, ex.Message));
            }
        }

        return BuildScanResult(parsed, failures, activeYear);
    }

    internal PublisherS21ScanResult BuildScanResult(
        IReadOnlyList<ParsedPublisher> parsed,
        IReadOnlyList<PublisherLoadFailure> failures,
        int activeYear)
    {
        // After sorting, parsed[^1] is the latest service year. Its personal data is shown here
        // and is used by ResolvePublisher when a new publisher is created.
        parsed = parsed.OrderBy(p => p.ServiceYear).ToList();
        var files = parsed.Select(p => new PublisherS21File(p.SourcePdfPath, p.DisplayName, p.ServiceYear)).ToList();

        // A blocking error does not stop the result from being built; it only suppresses matching
        // below.
        var blockingError = FindBlockingError(parsed);

        // The person shown comes from the latest sheet. It is null when every file failed or none
        // was given.
        var person = parsed.Count == 0
            ? null
            : new PublisherS21Person(parsed[^1].DisplayName, parsed[^1].DateOfBirth, parsed[^1].DateOfBaptism, parsed[^1].Gender);

        using var db = _factory.CreateDbContext();

        // Group numbers for the active year are listed in ascending order, even when nothing was
        // parsed or the scan is blocked.
        var groupsInOfferedOrder = db.ServiceGroups
            .Where(g => g.ServiceYear.Year == activeYear)
            .OrderBy(g => g.Number)
            .Select(g => g.Number)
            .ToList();

        PublisherS21Match? exactMatch = null;
        IReadOnlyList<PublisherS21Match> sameNameMatches = [];

        // With no sheets or with a blocking error, exactMatch stays null and sameNameMatches stays
        // empty.
        if (parsed.Count > 0 && blockingError is null)
        {
            var rows = LoadMatchRows(db, activeYear);
            // Sheets may carry different hashes and still pass FindBlockingError when their names
            // match, so every sheet's hash is tried.
            var identityHashes = parsed.Select(p => p.IdentityHash).ToHashSet(StringComparer.Ordinal);

            var exact = rows.Where(m => identityHashes.Contains(m.PublisherKey)).ToList();
            // Two stored publishers matching the sheets' hashes leave no single target, so the
            // scan is blocked instead of picking one.
            if (exact.Count > 1)
            {
                blockingError = Strings.PublisherS21SeveralMatchesMessage;
            }
            else if (exact.Count == 1)
            {
                exactMatch = exact[0].Match;
            }
            else
            {
                // Only when no hash matches, a stored publisher is offered if its name matches the
                // name on any sheet. Candidates are ordered by display name using the current
                // culture.
                sameNameMatches = rows
                    .Where(m => parsed.Any(p => IsSameName(m.PersonName, p.PersonName)))
                    .Select(m => m.Match)
                    .OrderBy(m => m.DisplayName, StringComparer.CurrentCulture)
                    .ToList();
            }
        }

        // The session carries the exact match key so that Apply can insist the import targets that
        // publisher.
        var session = new PublisherS21ImportSession(parsed, exactMatch?.PublisherKey);
        return new PublisherS21ScanResult(
            session, files, failures, blockingError, person, exactMatch, sameNameMatches, groupsInOfferedOrder);
    }

    // S-21 belongs to one person. If the parsed sheets disagree, importing them together
    // would mix two biographies on the same card - refuse, and say so.
    private static string? FindBlockingError(IReadOnlyList<ParsedPublisher> parsed)
    {
        // Any year that appears on two sheets blocks the import, and the first such year is
        // reported. For example, sheets for 2023, 2024 and 2024 report 2024.
        var yearDuplicate = parsed.GroupBy(p => p.ServiceYear).FirstOrDefault(g => g.Count() > 1);
        if (yearDuplicate is not null)
        {
            return string.Format(Strings.PublisherS21DuplicateYearFormat, yearDuplicate.Key);
        }

        // Every sheet is compared with the first one. A sheet conflicts only when both its hash
        // and its name differ, so a renamed or reordered name with a new hash still passes. An
        // empty list returns null.
        var first = parsed.FirstOrDefault();
        if (first is not null && parsed.Any(p =>
                !string.Equals(p.IdentityHash, first.IdentityHash, StringComparison.Ordinal)
                && !IsSameName(p.PersonName, first.PersonName)))
        {
            return Strings.PublisherS21DifferentPeopleMessage;
        }

        return null;
    }

    // Equal normalized names or a swapped first/last name count as the same person.
    private static bool IsSameName(string a, string b)
    {
        var na = PublisherIdentity.Normalize(a);
        // When a normalizes to an empty string it never matches, not even another blank name.
        return na.Length > 0
            && (string.Equals(na, PublisherIdentity.Normalize(b), StringComparison.Ordinal)
                || S21ImportEntityMapper.IsFirstRestSwap(a, b));
    }

    private static List<MatchRow> LoadMatchRows(CdmDbContext db, int activeYear)
    {
        // Query filters are ignored, so soft-deleted publishers are candidates too and are flagged
        // through IsDeleted. Group is the number of the first non-deleted active-year card that
        // has a group, or null when there is none.
        var rows = db.Publishers.IgnoreQueryFilters().AsNoTracking()
            .Select(p => new
            {
                p.IdentityHash,
                p.DisplayName,
                p.PersonName,
                p.DateOfBirth,
                p.DateOfBaptism,
                p.IsDeleted,
                IsInactive = p.InactiveCard != null && !p.InactiveCard.IsDeleted,
                Group = p.Cards
                    .Where(c => !c.IsDeleted && c.ServiceYear.Year == activeYear && c.ServiceGroup != null)
                    .Select(c => (int?)c.ServiceGroup!.Number)
                    .FirstOrDefault(),
            })
            .AsEnumerable();

        // AsEnumerable above moves the projection into memory, where the rows are wrapped with
        // their PersonName for the same-name comparison.
        return rows.Select(r => new MatchRow(
            new PublisherS21Match(
                r.IdentityHash, r.DisplayName, r.DateOfBirth, r.DateOfBaptism,
                r.IsDeleted, r.IsInactive, r.Group),
            r.PersonName)).ToList();
    }

    // A person plus their own name, so same-name candidates can be picked out of a
    // candidate list without a second query.
    private sealed record MatchRow(PublisherS21Match Match, string PersonName)
    {
        /// <summary>
        /// The hashes of the parsed sheets are compared against this key.
        /// </summary>
        public string PublisherKey => Match.PublisherKey;
    }

    public PublisherS21ImportOutcome Project(PublisherS21ImportSession session, PublisherS21ImportDecisions decisions)
    {
        ArgumentNullException.ThrowIfNull(session);
        ArgumentNullException.ThrowIfNull(decisions);

        using var db = _factory.CreateDbContext();
        // The context is disposed without SaveChanges, so the outcome previews what Commit would
        // report while leaving stored data unchanged.
        return Apply(db, session, decisions, DateTime.UtcNow);
    }

    public PublisherS21ImportOutcome Commit(PublisherS21ImportSession session, PublisherS21ImportDecisions decisions)
    {
        ArgumentNullException.ThrowIfNull(session);
        ArgumentNullException.ThrowIfNull(decisions);

        try
        {
            // The changes are applied and saved in one context. Any failure, including one from
            // SaveChanges, is wrapped in PublisherRepositoryException with the original message
            // appended. Errors from Invalid already have that type and pass through unchanged.
            using var db = _factory.CreateDbContext();
            var outcome = Apply(db, session, decisions, DateTime.UtcNow);
            db.SaveChanges();
            return outcome;
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException(
                "Nie udało się zaimportować głosiciela z S-21: " + ex.Message, ex);
        }
    }

    // -- Core: S-21 -> card(s) of one person ----------------------------

    private static PublisherS21ImportOutcome Apply(
        CdmDbContext db,
        PublisherS21ImportSession session,
        PublisherS21ImportDecisions decisions,
        DateTime now)
    {
        // An empty session is rejected before any publisher is looked up or created.
        if (session.Parsed.Count == 0)
        {
            throw Invalid("Brak arkuszy S-21 do zaimportowania.");
        }

        // An exact match in the data must be the target of the import.
        if (session.ExactMatchKey is not null
            && !string.Equals(decisions.TargetPublisherKey, session.ExactMatchKey, StringComparison.Ordinal))
        {
            throw Invalid("Głosiciel o tych samych danych jest już w bazie — arkusze muszą trafić do niego.");
        }

        // Restoring a soft-deleted publisher happens here, before the transfer check. A rejection
        // that follows is only discarded if SaveChanges is never reached.
        var (publisher, isNew, restored) = ResolvePublisher(db, session, decisions, now);

        // An open transfer rejects the whole import; no card is touched.
        if (publisher.Transfers.Any(t => t.IsOpen))
        {
            throw Invalid("Ten głosiciel jest przeniesiony do innego zboru. Najpierw zapisz jego powrót " +
                          "(Kartoteka → Przeniesieni do innego zboru → Powrót do zboru), a potem zaimportuj arkusze.");
        }

        var activeYear = decisions.ActiveYear;
        // The active year counts as filled only when it is non-zero and some sheet covers it. With
        // active year 2024 and sheets for 2023 and 2024 this is true. With active year 0 it is
        // always false.
        var activeYearFilled = activeYear != 0 && session.Parsed.Any(p => p.ServiceYear == activeYear);

        // The group lookup runs only for a filled active year. A null GroupNumber gives a null id,
        // and an unknown number throws.
        var groupId = activeYearFilled ? ResolveGroupId(db, activeYear, decisions.GroupNumber) : null;

        var clearedInactive = false;

        // Importing a sheet for the active year closes an open inactive card.
        if (activeYearFilled && publisher.InactiveCard is { IsDeleted: false, } inactiveCard)
        {
            // The inactive card is soft-deleted, not removed, so it can still be read later.
            inactiveCard.IsDeleted = true;
            inactiveCard.DeletedAtUtc = now;
            clearedInactive = true;
        }

        var groupAssigned = false;
        var years = new List<PublisherS21YearOutcome>();

        foreach (var parsed in session.Parsed)
        {
            var isActiveYear = parsed.ServiceYear == activeYear;
            // Cards are matched by year including deleted ones, so a deleted card for the same
            // year is revived below instead of duplicated.
            var existing = publisher.Cards.FirstOrDefault(c => c.ServiceYear?.Year == parsed.ServiceYear);

            if (existing is null)
            {
                // This is checked before ResolveServiceYear so that the outcome can report whether
                // the service year had to be created.
                var yearExists = db.ServiceYears.Any(y => y.Year == parsed.ServiceYear);
                var serviceYear = S21ImportEntityMapper.ResolveServiceYear(db, parsed.ServiceYear, now);

                // Only the active-year card receives the group; cards for other years get none.
                var card = S21ImportEntityMapper.NewCard(
                    parsed,
                    serviceYear,
                    isActiveYear ? groupId : null,
                    correctedFromYear: null);

                // A year covered as a whole by a congregation move is marked as a year
                // whose service end is unknown.
                if (publisher.Transfers.Any(t => t.CoversWholeYear(parsed.ServiceYear)))
                {
                    // -1 is the value used to mark that the service end is unknown.
                    card.ServiceEndMonth = -1;
                }

                publisher.Cards.Add(card);
                // A card counts as assigned only when a group was actually resolved.
                if (isActiveYear && groupId is not null)
                {
                    groupAssigned = true;
                }

                // Every data-bearing month of a new card counts as filled, and none are kept.
                years.Add(new PublisherS21YearOutcome(
                    parsed.ServiceYear,
                    PublisherS21CardAction.NewCard,
                    ServiceYearCreated: !yearExists,
                    MonthsFilled: parsed.Months.Count(HasData),
                    MonthsKept: 0));
                continue;
            }

            // A deleted card is brought back to life rather than skipped.
            var reopened = existing.IsDeleted;
            // A revived card then goes through the same month filling as a live one.
            if (reopened)
            {
                existing.IsDeleted = false;
                existing.DeletedAtUtc = null;
            }

            var (added, kept, newRemark) = FillCard(existing, parsed);

            // The existing group is replaced whenever it differs from the resolved id, including
            // when that id is null.
            if (isActiveYear && existing.ServiceGroupId != groupId)
            {
                existing.ServiceGroupId = groupId;
                groupAssigned = true;
            }

            // Revival takes precedence over filling. Filled means at least one month was added or
            // a card-level field was taken. Anything else reports an identical card.
            var action = reopened
                ? PublisherS21CardAction.ReviveCard
                : added > 0 || newRemark ? PublisherS21CardAction.Filled : PublisherS21CardAction.IdenticalExists;
            years.Add(new PublisherS21YearOutcome(parsed.ServiceYear, action, ServiceYearCreated: false, added, kept));
        }

        // One card is reported as lacking a group when the active year was imported without a
        // group number.
        var outcome = new PublisherS21ImportOutcome(
            publisher.IdentityHash, publisher.DisplayName,
            isNew, restored, clearedInactive, groupAssigned, years,
            CardsWithoutGroup: activeYearFilled && groupId is null ? 1 : 0);

        // UpdatedAtUtc is set only when the outcome reports a change.
        if (!outcome.IsUnchanged)
        {
            publisher.UpdatedAtUtc = now;
        }

        return outcome;
    }

    private static (PublisherEntity Publisher, bool IsNew, bool Restored) ResolvePublisher(
        CdmDbContext db,
        PublisherS21ImportSession session,
        PublisherS21ImportDecisions decisions,
        DateTime now)
    {
        // A null target key means the caller chose a new publisher, built from the latest sheet.
        if (decisions.TargetPublisherKey is null)
        {
            var created = S21ImportEntityMapper.NewPublisher(session.Parsed[^1], now);
            db.Publishers.Add(created);
            return (created, true, false);
        }

        // Deleted publishers are searched too, with cards, months, inactive card and transfers
        // loaded so Apply can inspect them in memory. An unknown key throws.
        var publisher = db.Publishers
                .IgnoreQueryFilters()
                .Include(p => p.Cards).ThenInclude(c => c.ServiceYear)
                .Include(p => p.Cards).ThenInclude(c => c.Months)
                .Include(p => p.InactiveCard)
                .Include(p => p.Transfers)
                .AsSplitQuery()
                .FirstOrDefault(p => p.IdentityHash == decisions.TargetPublisherKey)
            ?? throw Invalid("Nie znaleziono głosiciela " + decisions.TargetPublisherKey + ".");

        if (!publisher.IsDeleted)
        {
            return (publisher, false, false);
        }

        // Targeting a soft-deleted publisher restores it, and the outcome reports this as
        // Restored.
        publisher.IsDeleted = false;
        publisher.DeletedAtUtc = null;
        return (publisher, false, true);
    }

    /// <summary>
    /// Fills the months the parsed sheet has anything in and the card does not. A month
    /// that is already filled is left exactly as it is.
    /// </summary>
    private static (int Added, int Kept, bool RemarkTaken) FillCard(
        ServiceYearCardEntity card, ParsedPublisher parsed)
    {
        var added = 0;
        var kept = 0;

        foreach (var sheetMonth in parsed.Months)
        {
            var source = S21ImportEntityMapper.NewMonth(sheetMonth);
            var existing = card.Months.FirstOrDefault(m => m.ServiceMonth == source.ServiceMonth);

            // A month that already holds data is never overwritten, even by differing sheet
            // values.
            if (existing is not null && HasData(existing))
            {
                kept++;
                continue;
            }

            // An empty sheet month only adds a blank row when the card lacks that month, and it is
            // not counted as added.
            if (!HasData(sheetMonth))
            {
                if (existing is null)
                {
                    card.Months.Add(source);
                }

                continue;
            }

            if (existing is null)
            {
                card.Months.Add(source);
            }
            else
            {
                // An existing but empty row is filled in place. For example, if September has
                // data, October has an empty row and November is missing, a sheet with all three
                // gives added 2 and kept 1.
                existing.Participation = source.Participation;
                existing.BibleStudies = source.BibleStudies;
                existing.AuxiliaryPioneer = source.AuxiliaryPioneer;
                existing.Hours = source.Hours;
                existing.Remarks = source.Remarks;
            }

            added++;
        }

        var remarkTaken = false;

        // Card-level fields are copied only when the card has none, so existing remarks, hope and
        // appointments are kept.
        if (string.IsNullOrWhiteSpace(card.TotalRemarks) && !string.IsNullOrWhiteSpace(parsed.TotalRemarks))
        {
            card.TotalRemarks = parsed.TotalRemarks;
            remarkTaken = true;
        }

        if (card.Hope is null && parsed.Hope is not null)
        {
            card.Hope = parsed.Hope;
            remarkTaken = true;
        }

        if (card.Appointments == AppointmentType.None && parsed.Appointments != AppointmentType.None)
        {
            card.Appointments = parsed.Appointments;
            remarkTaken = true;
        }

        return (added, kept, remarkTaken);
    }

    /// <summary>
    /// The entity is adapted to the sheet record type so that both share one emptiness rule, with
    /// null strings treated as empty.
    /// </summary>
    private static bool HasData(MonthlyRecordEntity m) =>
        HasData(new MonthlyRecord(default, "", m.Participation, m.BibleStudies ?? "", m.AuxiliaryPioneer, m.Hours, m.Remarks ?? ""));

    // A month rendered as an empty row - sometimes a single space - carries nothing.
    private static bool HasData(MonthlyRecord m) =>
        m.Participation != ServiceParticipation.None
        || !string.IsNullOrWhiteSpace(m.BibleStudies)
        || m.AuxiliaryPioneer
        || m.Hours is not null
        || !string.IsNullOrWhiteSpace(m.Remarks);

    /// <summary>
    /// A missing group number is not an error and yields no group. A number with no group in the
    /// active year throws.
    /// </summary>
    private static int? ResolveGroupId(CdmDbContext db, int activeYear, int? groupNumber)
    {
        if (groupNumber is not int number)
        {
            return null;
        }

        var id = db.ServiceGroups
            .Where(g => g.ServiceYear.Year == activeYear && g.Number == number)
            .Select(g => (int?)g.Id)
            .FirstOrDefault();

        if (id is null)
        {
            throw Invalid($"Brak grupy {number} w roku służbowym {activeYear}.");
        }

        return id.Value;
    }

    /// <summary>
    /// The error is a PublisherRepositoryException with an InvalidOperationException inside, which
    /// is why Commit's filter lets it through without wrapping it again.
    /// </summary>
    private static PublisherRepositoryException Invalid(string message) =>
        new(message, new InvalidOperationException(message));
}
