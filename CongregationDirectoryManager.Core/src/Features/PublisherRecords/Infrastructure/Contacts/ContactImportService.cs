/*
 * Imports contact details from sheets in two steps that run in order. Scan loads every stored
 * publisher once as a candidate, reads each file through the sheet reader, splits and matches each
 * row, and returns a preview together with a session that holds the scanned rows. Commit takes
 * that session and one decision per row, then updates or creates publishers in a single context. A
 * row that throws becomes a failure entry, and all changes are saved in one call at the end.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Implements <see cref="IContactImportService"/>. A row is matched by its hidden identifier
/// first, then by name (either word order, diacritics folded); one hit is a match, several are
/// ambiguous.
/// </summary>
public sealed class ContactImportService : IContactImportService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly IContactSheetReader _reader;

    public ContactImportService(IDbContextFactory<CdmDbContext> factory, IContactSheetReader reader)
    {
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(reader);
        _factory = factory;
        _reader = reader;
    }

    public ContactScanResult Scan(IReadOnlyList<string> filePaths, IReadOnlyDictionary<string, string>? passwords = null)
    {
        ArgumentNullException.ThrowIfNull(filePaths);
        // Candidates are loaded once per scan, so every file is matched against the same snapshot
        // of stored publishers.
        var known = LoadCandidates();
        var rows = new List<ContactScanRow>();
        var failures = new List<ContactRowFailure>();
        foreach (var file in filePaths)
        {
            // A password is looked up by the exact file path; with no dictionary or no entry the
            // reader gets null.
            foreach (var raw in _reader.Read(file, passwords?.GetValueOrDefault(file)))
            {
                var (last, first) = SplitName(raw.Name);
                // A blank or whitespace-only name gives an empty surname, and such a row is
                // reported as a failure instead of being scanned.
                if (last.Length == 0)
                {
                    failures.Add(new ContactRowFailure(raw.RowNumber, raw.Name, "Brak nazwiska.", file));
                    continue;
                }

                var candidates = Match(raw, known);
                // Exactly one candidate is a match, none is unmatched, and two or more are
                // ambiguous.
                var status = candidates.Count switch
                {
                    1 => ContactMatchStatus.Matched,
                    0 => ContactMatchStatus.Unmatched,
                    _ => ContactMatchStatus.Ambiguous,
                };
                // RowId is rows.Count + 1, numbered from 1 across all files; failed rows use no
                // number. A target key is set only for a single match, and the candidates are kept
                // for choosing by hand.
                rows.Add(new ContactScanRow(rows.Count + 1, raw.RowNumber, Path.GetFileName(file), file, raw.Section, first, last, status,
                    status == ContactMatchStatus.Matched ? candidates[0].Key : null, candidates,
                    raw.Address, raw.Phone, raw.Emergency));
            }
        }

        // Every row has one status, so the matched, ambiguous and unmatched counts add up to the
        // row total.
        var preview = new ContactImportPreview(rows.Count,
            rows.Count(r => r.Status == ContactMatchStatus.Matched),
            rows.Count(r => r.Status == ContactMatchStatus.Ambiguous),
            rows.Count(r => r.Status == ContactMatchStatus.Unmatched),
            rows, known, failures);
        return new ContactScanResult(preview, new ContactImportSession(rows));
    }

    /// <summary>The identifier wins; otherwise every publisher whose name is the row's name in either order.</summary>
    internal static IReadOnlyList<ContactMatchCandidate> Match(RawContactRow raw, IReadOnlyList<ContactMatchCandidate> known)
    {
        // The key is compared ordinally and the first hit wins; a row without a key goes straight
        // to name matching.
        var byKey = known.FirstOrDefault(k => raw.Key.Length > 0 && string.Equals(k.Key, raw.Key, StringComparison.Ordinal));
        if (byKey is not null)
            return [byKey];

        // Both sides are normalized and upper-cased before comparing; a name that normalizes to
        // nothing matches no one.
        var name = PublisherIdentity.Normalize(raw.Name).ToUpperInvariant();
        return known.Where(k =>
            {
                var candidate = PublisherIdentity.Normalize(k.DisplayName).ToUpperInvariant();
                // IsFirstRestSwap handles the other word order, so one person can match under
                // either order.
                return name.Length > 0 && (name == candidate || S21ImportEntityMapper.IsFirstRestSwap(name, candidate));
            })
            .ToList();
    }

    /// <summary>The sheet writes "Surname First names": the first word is the surname.</summary>
    internal static (string Last, string First) SplitName(string name)
    {
        // Splits at the first space into at most two parts and trims the rest, so "Nowak Anna
        // Maria" gives ("Nowak", "Anna Maria") and an empty name gives ("", "").
        var parts = name.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        return parts.Length switch
        {
            0 => ("", ""),
            1 => (parts[0], ""),
            _ => (parts[0], parts[1].Trim()),
        };
    }

    /// <summary>
    /// Inactive publishers are included as well and flagged, and phones and emergency contacts are
    /// joined the same way the export joins them.
    /// </summary>
    private List<ContactMatchCandidate> LoadCandidates()
    {
        using var db = _factory.CreateDbContext();
        return db.Publishers.AsNoTracking()
            .Include(p => p.Phones)
            .Include(p => p.EmergencyContacts)
            .Include(p => p.InactiveCard)
            .AsSplitQuery()
            .AsEnumerable()
            .Select(p => new ContactMatchCandidate(
                p.IdentityHash,
                p.DisplayName,
                p.Address,
                string.Join(", ", p.Phones.Select(x => x.Value)),
                string.Join("; ", p.EmergencyContacts.Select(e => $"{e.Name} {e.Phone}".Trim())),
                p.InactiveCard is { IsDeleted: false }))
            .OrderBy(c => c.DisplayName, NameCollation.Comparer)
            .ToList();
    }

    public ContactImportSummary Commit(
        ContactImportSession session, ContactImportDecisions decisions, IProgress<ContactImportProgress>? progress = null)
    {
        ArgumentNullException.ThrowIfNull(session);
        ArgumentNullException.ThrowIfNull(decisions);

        // One timestamp is shared by every row written in this commit.
        var now = DateTime.UtcNow;
        using var db = _factory.CreateDbContext();
        // Updated publishers are tracked by key in a set, so a publisher updated by several rows
        // counts once.
        var updated = new HashSet<string>(StringComparer.Ordinal);
        var failures = new List<ContactRowFailure>();
        int fields = 0, createdActive = 0, createdInactive = 0, skipped = 0, done = 0;
        // Rows are looked up by RowId, which Scan numbers uniquely. A decision with an unknown id
        // gets a null row, and its failure then shows row 0 and no file.
        var rows = session.Rows.ToDictionary(r => r.RowId);

        foreach (var decision in decisions.Rows)
        {
            var row = rows.GetValueOrDefault(decision.RowId);
            var name = $"{decision.FirstName} {decision.LastName}".Trim();
            // Progress is reported before each row, counting from 0; a last report after the save
            // gives the full count.
            progress?.Report(new ContactImportProgress(done++, decisions.Rows.Count, name));
            try
            {
                switch (decision.Action)
                {
                    case ContactRowAction.Skip:
                        skipped++;
                        break;
                    case ContactRowAction.Update:
                        // The target is found by identity hash; when none is found, the exception
                        // becomes this row's failure.
                        var target = db.Publishers
                            .Include(p => p.Phones).Include(p => p.EmergencyContacts)
                            .FirstOrDefault(p => p.IdentityHash == decision.TargetPublisherKey)
                            ?? throw new InvalidOperationException("Nie znaleziono głosiciela.");
                        // The update time changes only when at least one field was applied.
                        var written = Apply(target, decision);
                        if (written > 0)
                        {
                            target.UpdatedAtUtc = now;
                            updated.Add(target.IdentityHash);
                            fields += written;
                        }

                        break;
                    // Both create actions land here and differ only in the card Create gives the
                    // new publisher.
                    default:
                        var created = Create(db, decision, now);
                        fields += Apply(created, decision);
                        if (decision.Action == ContactRowAction.CreateInactive) createdInactive++; else createdActive++;
                        break;
                }
            }
            catch (Exception ex)
            {
                failures.Add(new ContactRowFailure(row?.RowNumber ?? 0, name, ex.Message, row?.SourceFile ?? ""));
            }
        }

        // Nothing reaches the database until every decision has been processed.
        db.SaveChanges();
        progress?.Report(new ContactImportProgress(done, decisions.Rows.Count, ""));
        // The total is the number of scanned rows in the session, not the number of decisions.
        return new ContactImportSummary(session.Rows.Count, updated.Count, fields, createdActive, createdInactive, skipped, failures);
    }

    private static PublisherEntity Create(CdmDbContext db, ContactRowDecision decision, DateTime now)
    {
        // The stored name is surname first and the display name first name first, so Anna and
        // Nowak give "Nowak Anna" and "Anna Nowak".
        var personName = $"{decision.LastName} {decision.FirstName}".Trim();
        var hash = PublisherIdentity.ComputeHash(personName, "", "");
        // Query filters are ignored, so publishers hidden by global filters also block a duplicate
        // name.
        if (db.Publishers.IgnoreQueryFilters().Any(p => p.IdentityHash == hash))
            throw new InvalidOperationException("Głosiciel o tym imieniu i nazwisku już istnieje.");

        var entity = new PublisherEntity
        {
            IdentityHash = hash,
            PersonName = personName,
            DisplayName = $"{decision.FirstName} {decision.LastName}".Trim(),
            CreatedAtUtc = now,
            UpdatedAtUtc = now,
        };
        // An inactive publisher gets an inactive card; an active one gets a card in the latest
        // service year, or no card when there are no years.
        if (decision.Action == ContactRowAction.CreateInactive)
        {
            entity.InactiveCard = new InactiveCardEntity { CreatedAtUtc = now, UpdatedAtUtc = now };
        }
        else if (db.ServiceYears.OrderByDescending(y => y.Year).FirstOrDefault() is { } year)
        {
            entity.Cards.Add(new ServiceYearCardEntity { ServiceYear = year });
        }

        db.Publishers.Add(entity);
        return entity;
    }

    /// <summary>Writes the applied fields; phones split on commas or semicolons.</summary>
    private static int Apply(PublisherEntity publisher, ContactRowDecision decision)
    {
        // Returns how many of the three fields were applied (0 to 3), whether or not their values
        // changed.
        var written = 0;
        if (decision.Address.Apply)
        {
            publisher.Address = decision.Address.Value.Trim();
            written++;
        }

        if (decision.Phone.Apply)
        {
            // The stored phones are replaced: "600 1, 600 2; 600 3" gives three phones, and an
            // applied empty value clears them all.
            publisher.Phones.Clear();
            publisher.Phones.AddRange(decision.Phone.Value.Split([',', ';'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(v => new ContactPhoneEntity { Value = v }));
            written++;
        }

        if (decision.Emergency.Apply)
        {
            publisher.EmergencyContacts.Clear();
            // Each semicolon part becomes one contact, so "Anna Nowak +48 600 100 200" gives the
            // name "Anna Nowak" and the phone "+48 600 100 200".
            publisher.EmergencyContacts.AddRange(EmergencyContactParser.ParseAll(decision.Emergency.Value)
                .Select(e => new EmergencyContactEntity { Name = e.Name, Phone = e.Phone }));
            written++;
        }

        return written;
    }
}
