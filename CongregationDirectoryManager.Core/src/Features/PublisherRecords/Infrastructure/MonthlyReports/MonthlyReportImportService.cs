/*
 * Imports filled-in monthly report sheets into publishers' service-year cards in two stages. Scan
 * reads each file through the sheet reader and matches every row to a publisher. For a single
 * match in a file with a known year and month, it also attaches the stored manual fields. It
 * returns a preview with counts and a session that holds the rows and files. Project and Commit
 * both push the session and the user's decisions through Run, which settles each row's action,
 * target and year/month and applies values via Apply. Project works on untracked entities and
 * saves nothing; Commit tracks them and saves once at the end.
 */
using System.Globalization;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>
/// Implements <see cref="IMonthlyReportImportService"/>. Rows match by the hidden key, else by a
/// single same-name publisher; each written row fills one month of the publisher's card for the
/// file's service year. A blank cell leaves the stored value alone; a value that is not a
/// number where one is needed is dropped and counted.
/// </summary>
public sealed class MonthlyReportImportService : IMonthlyReportImportService
{
    /// <summary>
    /// These labels name the fields in change lists and warnings.
    /// </summary>
    private const string ParticipatedLabel = "Uczestniczył";
    public const string StudiesLabel = "Studia biblijne";
    private const string AuxLabel = "P.P.";
    public const string HoursLabel = "Godziny";
    private const string RemarksLabel = "Uwagi";

    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly IMonthlyReportSheetReader _reader;

    public MonthlyReportImportService(IDbContextFactory<CdmDbContext> factory, IMonthlyReportSheetReader reader)
    {
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(reader);
        _factory = factory;
        _reader = reader;
    }

    /// <summary>
    /// One context serves the whole scan, and the publisher list is loaded once. A password is
    /// looked up by the exact path string; a missing entry passes null.
    /// </summary>
    public MonthlyReportScanResult Scan(IReadOnlyList<string> filePaths, IReadOnlyDictionary<string, string>? passwords = null)
    {
        ArgumentNullException.ThrowIfNull(filePaths);
        using var db = _factory.CreateDbContext();
        var known = db.Publishers.AsNoTracking().OrderBy(p => p.DisplayName)
            .Select(p => new MonthlyReportPublisher(p.IdentityHash, p.DisplayName)).ToList();
        var files = new List<MonthlyReportScanFile>();
        var rows = new List<MonthlyReportScanRow>();
        foreach (var path in filePaths)
        {
            // Nothing here catches a failure from the reader, so one unreadable file ends the
            // whole scan.
            var sheet = _reader.Read(path, passwords?.GetValueOrDefault(path));
            files.Add(new MonthlyReportScanFile(path, sheet.GroupLabel ?? "", sheet.Year, sheet.MonthOrdinal));
            foreach (var raw in sheet.Rows)
            {
                var candidates = Match(raw, known);
                // One candidate means Matched, none means Unmatched, and two or more (for example
                // two publishers with the same name) means Ambiguous.
                var status = candidates.Count switch
                {
                    1 => MonthlyReportMatchStatus.Matched,
                    0 => MonthlyReportMatchStatus.Unmatched,
                    _ => MonthlyReportMatchStatus.Ambiguous,
                };
                var key = status == MonthlyReportMatchStatus.Matched ? candidates[0].Key : null;
                // Stored manual fields are read only for a matched row when the sheet gives both
                // year and month. This costs one query per row.
                var existing = key is not null && sheet.Year is int y && sheet.MonthOrdinal is int m
                    ? ManualFields(FindMonth(db, key, y, m)) : null;
                // RowId is rows.Count + 1, so ids run 1, 2, 3… across all files in scan order.
                // Decisions find their rows by these ids.
                rows.Add(new MonthlyReportScanRow(rows.Count + 1, path, raw.RowNumber, Path.GetFileName(path), raw.Key,
                    status, key, candidates, raw, existing));
            }
        }

        var preview = new MonthlyReportPreview(files, rows, known, rows.Count,
            rows.Count(r => r.Status == MonthlyReportMatchStatus.Matched),
            rows.Count(r => r.Status == MonthlyReportMatchStatus.Ambiguous),
            rows.Count(r => r.Status == MonthlyReportMatchStatus.Unmatched));
        return new MonthlyReportScanResult(preview, new MonthlyReportImportSession(rows, files));
    }

    /// <summary>The key wins; otherwise every publisher whose name is the row's name in either word order.</summary>
    internal static IReadOnlyList<MonthlyReportPublisher> Match(RawMonthlyReportRow raw, IReadOnlyList<MonthlyReportPublisher> known)
    {
        // An empty row key never matches, even a publisher whose key is empty. The comparison is
        // ordinal.
        var byKey = known.FirstOrDefault(k => raw.Key.Length > 0 && string.Equals(k.Key, raw.Key, StringComparison.Ordinal));
        if (byKey is not null)
            return [byKey];

        // Both names are normalized and upper-cased invariantly. An empty row name yields no
        // candidates, so a row with neither key nor name is Unmatched.
        var name = PublisherIdentity.Normalize(raw.DisplayName).ToUpperInvariant();
        return known.Where(k =>
            {
                var candidate = PublisherIdentity.Normalize(k.DisplayName).ToUpperInvariant();
                return name.Length > 0 && (name == candidate || S21ImportEntityMapper.IsFirstRestSwap(name, candidate));
            })
            .ToList();
    }

    public MonthlyReportProjection Project(MonthlyReportImportSession session, MonthlyReportDecisions decisions)
    {
        using var db = _factory.CreateDbContext();
        return Run(db, session, decisions, write: false);
    }

    public MonthlyReportImportSummary Commit(MonthlyReportImportSession session, MonthlyReportDecisions decisions)
    {
        using var db = _factory.CreateDbContext();
        // Apply changes tracked entities and new months are added to cards, but nothing reaches
        // the database until this single SaveChanges after all rows.
        var projection = Run(db, session, decisions, write: true);
        db.SaveChanges();
        return projection.Summary;
    }

    private static MonthlyReportProjection Run(CdmDbContext db, MonthlyReportImportSession session, MonthlyReportDecisions decisions, bool write)
    {
        ArgumentNullException.ThrowIfNull(session);
        ArgumentNullException.ThrowIfNull(decisions);
        // ToDictionary throws if two row decisions share a RowId or two file decisions share a
        // source file.
        var rowDecisions = decisions.Rows.ToDictionary(d => d.RowId);
        var fileDecisions = decisions.Files.ToDictionary(f => f.SourceFile, StringComparer.Ordinal);
        var projected = new List<MonthlyReportProjectedRow>();
        var failures = new List<MonthlyReportRowFailure>();
        int written = 0, fields = 0, dropped = 0, unmatched = 0, skipped = 0, unresolved = 0;

        foreach (var row in session.Rows)
        {
            var decision = rowDecisions.GetValueOrDefault(row.RowId);
            // Without a decision, a matched row is written and any other row is skipped.
            var action = decision?.Action ?? (row.MatchedPublisherKey is null ? MonthlyReportRowAction.Skip : MonthlyReportRowAction.Write);
            // A non-empty chosen key overrides the match, which is how an ambiguous or unmatched
            // row gets written.
            var key = decision?.TargetPublisherKey is { Length: > 0 } chosen ? chosen : row.MatchedPublisherKey;
            // An explicit file decision wins. Otherwise the scanned file is used only if it had
            // both year and month; if neither applies, file stays null and the row counts as
            // unresolved.
            var file = fileDecisions.GetValueOrDefault(row.SourceFile)
                ?? session.Files.Where(f => f.SourceFile == row.SourceFile && f.Year is not null && f.MonthOrdinal is not null)
                    .Select(f => new MonthlyReportFileDecision(f.SourceFile, f.Year!.Value, f.MonthOrdinal!.Value)).FirstOrDefault();
            var warnings = new List<string>();
            var changes = new List<MonthlyReportFieldChange>();
            var isUnresolved = false;

            // The checks run in order (skip, then no key, then no year/month), so each row lands
            // in exactly one counter.
            if (action == MonthlyReportRowAction.Skip)
                skipped++;
            else if (key is null)
                unmatched++;
            else if (file is null)
            {
                unresolved++;
                isUnresolved = true;
            }
            else
            {
                // The card is tracked only when writing. In Project, Apply edits detached copies
                // that are simply discarded.
                var month = FindMonth(db, key, file.Year, file.MonthOrdinal, tracked: write);
                if (month.Card is null)
                {
                    // A missing card for the year is recorded as a row failure, not thrown. The
                    // row is still projected, with no changes.
                    failures.Add(new MonthlyReportRowFailure(row.RowNumber, row.Raw.DisplayName,
                        $"Brak karty na rok służbowy {file.Year}.", row.SourceFile));
                }
                else
                {
                    var values = decision?.Values ?? MonthlyReportRowValues.FromRaw(row.Raw, row.Existing);
                    // A new record gets only ServiceMonth. It is added to the card only when
                    // writing and when something changed, so a row of blank or invalid cells
                    // creates no empty month.
                    var target = month.Record ?? new MonthlyRecordEntity { ServiceMonth = file.MonthOrdinal };
                    changes = Apply(target, values, warnings);
                    dropped += changes.Count(c => c.Dropped);
                    // Example: hours 10 over stored 8, blank remarks and studies "abc" give one
                    // change and one drop, so written +1, fields +1 and dropped +1.
                    var changedCount = changes.Count(c => c.Changed && !c.Dropped);
                    if (changedCount > 0)
                    {
                        written++;
                        fields += changedCount;
                        if (write && month.Record is null)
                            month.Card.Months.Add(target);
                    }
                }
            }

            projected.Add(new MonthlyReportProjectedRow(row.RowId, row.SourceFile, row.RowNumber, row.Raw.DisplayName, row.Status,
                changes.Any(c => c.Changed && !c.Dropped), changes, warnings, isUnresolved));
        }

        var summary = new MonthlyReportImportSummary(session.Rows.Count, written, fields, dropped, unmatched, skipped, unresolved, failures);
        return new MonthlyReportProjection(projected, summary);
    }

    /// <summary>Sets each non-blank value on <paramref name="month"/> and lists what changed.</summary>
    internal static List<MonthlyReportFieldChange> Apply(MonthlyRecordEntity month, MonthlyReportRowValues values, List<string> warnings)
    {
        var changes = new List<MonthlyReportFieldChange>();

        // A blank cell keeps the stored value. An unchanged non-blank value is still listed, with
        // Changed false, so the preview shows it.
        void Text(string label, string raw, string old, Action<string> set)
        {
            var value = raw.Trim();
            if (value.Length == 0)
                return;
            var changed = value != old;
            changes.Add(new MonthlyReportFieldChange(label, old, value, changed, false, ""));
            if (changed)
                set(value);
        }

        void Number(string label, string raw, int? old, Action<int> set)
        {
            var value = raw.Trim();
            if (value.Length == 0)
                return;
            var oldText = old?.ToString(CultureInfo.InvariantCulture) ?? "";
            // NumberStyles.None accepts digits only, so "-3", "1,5" or a value too large for int
            // is dropped with a warning and never written.
            if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var number))
            {
                var reason = $"„{value}” nie jest liczbą.";
                warnings.Add($"{label}: {reason}");
                changes.Add(new MonthlyReportFieldChange(label, oldText, value, false, true, reason));
                return;
            }

            changes.Add(new MonthlyReportFieldChange(label, oldText, value, number != old, false, ""));
            set(number);
        }

        // Any other text in the participation cell is ignored without a warning. The comparison is
        // done on the yes/no text.
        if (MonthlyReportColumns.IsAffirmative(values.Participated) || MonthlyReportColumns.IsNegative(values.Participated))
        {
            var participation = MonthlyReportColumns.IsAffirmative(values.Participated)
                ? ServiceParticipation.Participated : ServiceParticipation.NotSubmitted;
            Text(ParticipatedLabel, ParticipationText(participation), ParticipationText(month.Participation), _ => month.Participation = participation);
        }

        // Studies are stored as text. A stored value that does not parse counts as null, so any
        // number counts as a change.
        Number(StudiesLabel, values.BibleStudies, int.TryParse(month.BibleStudies, out var studies) ? studies : null,
            n => month.BibleStudies = n.ToString(CultureInfo.InvariantCulture));
        // The setter only ever sets true. A non-affirmative cell against a stored true produces an
        // entry with Changed false, so the import never clears the flag.
        if (MonthlyReportColumns.IsAffirmative(values.AuxiliaryPioneer) != month.AuxiliaryPioneer && values.AuxiliaryPioneer.Trim().Length > 0)
            Text(AuxLabel, MonthlyReportColumns.Yes, month.AuxiliaryPioneer ? MonthlyReportColumns.Yes : "", _ => month.AuxiliaryPioneer = true);
        Number(HoursLabel, values.Hours, month.Hours, n => month.Hours = n);
        Text(RemarksLabel, values.Remarks, month.Remarks ?? "", v => month.Remarks = v);
        Number(MonthlyReportColumns.Illness, values.IllnessDays, month.IllnessDays, n => month.IllnessDays = n);
        Number(MonthlyReportColumns.Vacation, values.VacationDays, month.VacationDays, n => month.VacationDays = n);
        Number(MonthlyReportColumns.OtherActivity, values.OtherActivityHours, month.OtherActivityHours, n => month.OtherActivityHours = n);
        Text(MonthlyReportColumns.OtherActivityDescription, values.OtherActivityDescription, month.OtherActivityDescription ?? "",
            v => month.OtherActivityDescription = v);
        return changes;
    }

    /// <summary>
    /// Any other state maps to empty text, so setting a yes or no from that state counts as a
    /// change.
    /// </summary>
    private static string ParticipationText(ServiceParticipation p) => p switch
    {
        ServiceParticipation.Participated => MonthlyReportColumns.Yes,
        ServiceParticipation.NotSubmitted => MonthlyReportColumns.No,
        _ => "",
    };

    /// <summary>
    /// Returns the first non-deleted card of the year for the key, with its months loaded. Record
    /// is null when that month has no entry yet.
    /// </summary>
    private static (ServiceYearCardEntity? Card, MonthlyRecordEntity? Record) FindMonth(
        CdmDbContext db, string key, int year, int monthOrdinal, bool tracked = false)
    {
        var query = db.ServiceYearCards.Include(c => c.Months)
            .Where(c => !c.IsDeleted && c.ServiceYear.Year == year && c.Publisher.IdentityHash == key);
        var card = (tracked ? query : query.AsNoTracking()).FirstOrDefault();
        return (card, card?.Months.FirstOrDefault(m => m.ServiceMonth == monthOrdinal));
    }

    /// <summary>
    /// Returns null when no record exists, so scan rows for a new month carry no existing manual
    /// fields.
    /// </summary>
    private static MonthlyReportExistingManualFields? ManualFields((ServiceYearCardEntity? Card, MonthlyRecordEntity? Record) month) =>
        month.Record is not { } r
            ? null
            : new MonthlyReportExistingManualFields(
                r.IllnessDays?.ToString(CultureInfo.InvariantCulture) ?? "",
                r.VacationDays?.ToString(CultureInfo.InvariantCulture) ?? "",
                r.OtherActivityHours?.ToString(CultureInfo.InvariantCulture) ?? "",
                r.OtherActivityDescription ?? "");
}
