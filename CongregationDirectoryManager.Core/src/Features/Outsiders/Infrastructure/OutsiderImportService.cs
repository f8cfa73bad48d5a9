/*
 * Turns scanned outsider PDF sheets into an in-memory import session and later into a preview or
 * database writes. ScanAsync reads every file, then matches each row's numeric Key to an outsider
 * Id in the service's list for that sheet's service year, and numbers the rows. Project and Commit
 * both reload that list from the service and run the same PlanRow on each row, so the preview and
 * the write agree on which fields change. Commit writes person changes before period changes and
 * records a failing row without stopping the rest.
 */
using System.Globalization;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;

/// <summary>
/// Domyślna implementacja <see cref="IOutsiderImportService"/>.
/// Skan: odczyt PDF + match po Key w pamięci. Abort = po prostu porzucony
/// session (brak zmian w DB).
/// </summary>
public sealed class OutsiderImportService : IOutsiderImportService
{
    /// <summary>
    /// Used only by ScanAsync, where its synchronous Read runs on the thread pool.
    /// </summary>
    private readonly OutsiderPdfReader _reader;
    private readonly IOutsiderService _service;

    public OutsiderImportService(OutsiderPdfReader reader, IOutsiderService service)
    {
        ArgumentNullException.ThrowIfNull(reader);
        ArgumentNullException.ThrowIfNull(service);
        _reader = reader;
        _service = service;
    }

    public async Task<OutsiderScanResult> ScanAsync(
        IReadOnlyList<string> filePaths,
        string? password = null,
        IProgress<ExportProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(filePaths);

        // 1) Parsing PDFów.
        var sheets = new List<OutsiderSheetData>(filePaths.Count);
        var done = 0;
        foreach (var path in filePaths)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Reported before each file, with the count finished so far; for two files:
            // (0,2,a.pdf), (1,2,b.pdf), then (2,2,null) after the loop.
            progress?.Report(new ExportProgress(done, filePaths.Count, Path.GetFileName(path)));
            // The token stops the read only if it is cancelled before the task starts; a read that
            // has begun runs to its end.
            var sheet = await Task.Run(() => _reader.Read(path, password), cancellationToken)
                .ConfigureAwait(false);
            sheets.Add(sheet);
            done++;
        }
        progress?.Report(new ExportProgress(done, filePaths.Count, null));

        // 2) Match w pamięci.
        var context = BuildContext(sheets.Select(s => s.ServiceYear));

        // 3) Session rows.
        var rows = new List<OutsiderScanRow>();
        // Numbered from 1 across all sheets, so each RowId is unique within one session.
        var id = 1;
        foreach (var sheet in sheets)
        {
            var year = sheet.ServiceYear;
            // The context was built from every sheet's year, so an entry is found here; the null
            // check only keeps the match expression total.
            var outsidersOfYear = context.GetValueOrDefault(year);
            foreach (var raw in sheet.Rows)
            {
                // A row matches only when its Key, trimmed, parses as an invariant integer that is
                // an outsider Id for that year: " 42 " matches Id 42, while "A42" or an unlisted
                // Id stays Unmatched.
                int? matchedId = ParseId(raw.Key) is int parsed && outsidersOfYear is not null && outsidersOfYear.ContainsKey(parsed)
                    ? parsed
                    : null;
                rows.Add(new OutsiderScanRow(
                    RowId: id++,
                    SourceFile: sheet.SourceFile,
                    ServiceYear: year,
                    Period: sheet.Period,
                    RowNumber: raw.RowNumber,
                    DisplayName: raw.DisplayName,
                    Status: matchedId is null ? OutsiderMatchStatus.Unmatched : OutsiderMatchStatus.Matched,
                    MatchedId: matchedId,
                    Raw: raw));
            }
        }

        var session = new OutsiderImportSession(rows);
        var preview = new OutsiderScanPreview(
            TotalRows: rows.Count,
            Matched: rows.Count(r => r.Status == OutsiderMatchStatus.Matched),
            Unmatched: rows.Count(r => r.Status == OutsiderMatchStatus.Unmatched));
        return new OutsiderScanResult(preview, session);
    }

    public OutsiderImportProjection Project(OutsiderImportSession session)
    {
        ArgumentNullException.ThrowIfNull(session);

        // Rebuilt from current data rather than kept from the scan, so a row whose outsider has
        // disappeared since the scan plans no changes.
        var context = BuildContext(session.Rows.Select(r => r.ServiceYear));
        var projected = new List<OutsiderProjectedRow>(session.Rows.Count);
        var rowsWithScheduledChange = 0;
        var fields = 0;
        var skipped = 0;

        foreach (var scan in session.Rows)
        {
            var plan = PlanRow(scan, context);
            projected.Add(new OutsiderProjectedRow(
                scan.RowId, scan.SourceFile, scan.RowNumber, scan.DisplayName,
                scan.Status, plan.FieldsChanged, plan.Changes, plan.Warning));

            // Unmatched rows still appear in the projection, with an empty change list, but count
            // only as skipped.
            if (scan.Status == OutsiderMatchStatus.Unmatched)
            {
                skipped++;
                continue;
            }

            // A matched row with nothing to change adds to neither count.
            if (plan.FieldsChanged > 0)
            {
                rowsWithScheduledChange++;
                fields += plan.FieldsChanged;
            }
        }
        return new OutsiderImportProjection(projected, rowsWithScheduledChange, fields, skipped);
    }

    public OutsiderImportSummary Commit(OutsiderImportSession session)
    {
        ArgumentNullException.ThrowIfNull(session);

        var context = BuildContext(session.Rows.Select(r => r.ServiceYear));
        var writtenRows = 0;
        var writtenFields = 0;
        var skipped = 0;
        var failures = new List<OutsiderRowFailure>();

        foreach (var scan in session.Rows)
        {
            if (scan.Status == OutsiderMatchStatus.Unmatched)
            {
                skipped++;
                continue;
            }

            var plan = PlanRow(scan, context);
            // Unchanged matched rows are neither written nor skipped, so TotalRows can exceed
            // RowsWritten plus Unmatched plus failures.
            if (plan.FieldsChanged == 0)
                continue;

            try
            {
                // If UpdatePeriod throws after UpdatePerson has run, the row is still recorded as
                // a failure and adds nothing to the counters.
                if (plan.UpdatedPerson is not null)
                    _service.UpdatePerson(plan.UpdatedPerson);
                if (plan.UpdatedPeriod is not null)
                    _service.UpdatePeriod(plan.UpdatedPeriod);
                writtenRows++;
                writtenFields += plan.FieldsChanged;
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the row is identified by file, row number
                // and name.
                failures.Add(new OutsiderRowFailure(scan.SourceFile, scan.RowNumber, scan.DisplayName, ex.Message));
            }
        }

        return new OutsiderImportSummary(
            TotalRows: session.Rows.Count,
            RowsWritten: writtenRows,
            FieldsChanged: writtenFields,
            Unmatched: skipped,
            Failures: failures);
    }

    // ------------------------------------------------------------------ //
    // Wspólne helpery: kontekst match + planowanie zmian.
    // ------------------------------------------------------------------ //

    private Dictionary<int, IReadOnlyDictionary<int, OutsiderRow>> BuildContext(IEnumerable<int> years)
    {
        var context = new Dictionary<int, IReadOnlyDictionary<int, OutsiderRow>>();
        // Distinct queries each year once; ToDictionary throws if one year's list holds the same
        // person Id twice.
        foreach (var year in years.Distinct())
        {
            context[year] = _service.List(year).ToDictionary(r => r.Person.Id);
        }
        return context;
    }

    /// <summary>
    /// Decyduje, jakie pola nadpisujemy na podstawie zeskanowanego wiersza:
    /// same pola inbound (contactInfo, additionalInfo, contactSucceeded,
    /// contactDate) + Warning dla nieczytelnej daty kontaktu.
    /// </summary>
    private static RowPlan PlanRow(
        OutsiderScanRow scan,
        IReadOnlyDictionary<int, IReadOnlyDictionary<int, OutsiderRow>> ctx)
    {
        // No plan when the row is unmatched or its outsider is no longer listed for that year.
        if (scan.MatchedId is not { } id
            || !ctx.TryGetValue(scan.ServiceYear, out var outsidersOfYear)
            || !outsidersOfYear.TryGetValue(id, out var outsider))
        {
            return new RowPlan(null, null, Array.Empty<OutsiderFieldChange>(), 0, null);
        }

        var raw = scan.Raw;
        var person = outsider.Person;
        var period = outsider.PeriodOf(scan.Period);

        string? warning = null;
        // Normalize trims and maps a blank cell to null, so a blank contact cell clears stored
        // contact info.
        var newContactInfo = Normalize(raw.ContactInfo);
        var newAdditionalInfo = Normalize(raw.AdditionalInfo);

        // The stored date stays when the cell is blank or unreadable; an unreadable one also sets
        // the warning.
        DateOnly? newContactDate = period.ContactDate;
        if (raw.ContactDate.Trim().Length > 0)
        {
            var parsed = OutsiderDateFormat.Parse(raw.ContactDate);
            if (!parsed.HasValue)
                warning = "Nieczytelna data kontaktu: „" + raw.ContactDate.Trim() + "” — pominięto.";
            else
                newContactDate = parsed;
        }

        // The cell's value wins when the box is ticked or a date is present; an unticked row with
        // a date gives false, and an unticked row without a date keeps the stored value.
        bool? newContactSucceeded = raw.ContactSucceeded || raw.ContactDate.Trim().Length > 0
            ? raw.ContactSucceeded
            : period.ContactSucceeded;

        // Values are compared as display text, so null and "" count as equal; the person field
        // must stay first because the code below reads changes[0].
        var changes = new List<OutsiderFieldChange>
        {
            Change("Dane kontaktowe", person.ContactInfo ?? "", newContactInfo ?? ""),
            Change("Dodatkowe informacje", period.AdditionalInfo ?? "", newAdditionalInfo ?? ""),
            Change("Skont.", Bool(period.ContactSucceeded), Bool(newContactSucceeded)),
            Change("Data kontaktu", OutsiderDateFormat.Format(period.ContactDate), OutsiderDateFormat.Format(newContactDate)),
        };

        var fieldsChanged = changes.Count(c => c.Changed);
        if (fieldsChanged == 0)
            return new RowPlan(null, null, changes, 0, warning);

        var personChanged = changes[0].Changed;
        // The other three entries belong to the period record.
        var periodChanged = changes.Skip(1).Any(c => c.Changed);

        var updatedPerson = personChanged
            ? person with { ContactInfo = newContactInfo }
            : null;
        // Once any period field differs, all three new period values are written together.
        var updatedPeriod = periodChanged
            ? period with
            {
                AdditionalInfo = newAdditionalInfo,
                ContactSucceeded = newContactSucceeded,
                ContactDate = newContactDate,
            }
            : null;

        return new RowPlan(updatedPerson, updatedPeriod, changes, fieldsChanged, warning);
    }

    private sealed record RowPlan(
        Outsider? UpdatedPerson,
        OutsiderPeriod? UpdatedPeriod,
        IReadOnlyList<OutsiderFieldChange> Changes,
        int FieldsChanged,
        string? Warning);

    // ------------------------------------------------------------------ //
    // Drobne helpery.
    // ------------------------------------------------------------------ //

    private static OutsiderFieldChange Change(string label, string oldValue, string newValue)
        => new(label, oldValue, newValue, !string.Equals(oldValue, newValue, StringComparison.Ordinal));

    /// <summary>
    /// The tri-state value becomes localized text, so the comparison above runs on those labels.
    /// </summary>
    private static string Bool(bool? value) => value switch
    {
        true => Strings.OutsidersResultSucceeded,
        false => Strings.OutsidersResultFailed,
        null => Strings.OutsidersResultNotAttempted,
    };

    /// <summary>
    /// NumberStyles.Integer accepts a leading sign, so "-3" parses to -3 and is then looked up like
    /// any other Id.
    /// </summary>
    private static int? ParseId(string key)
        => int.TryParse(key.Trim(), NumberStyles.Integer,
            CultureInfo.InvariantCulture, out var id) ? id : null;

    private static string? Normalize(string? value)
        => string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
