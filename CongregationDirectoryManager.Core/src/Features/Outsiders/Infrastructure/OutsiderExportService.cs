/*
 * Writes the outsiders of one service year to PDF sheets for a single contact period. ExportAsync
 * reads the rows once and splits them into sheets: one per responsible elder, grouped by that
 * period's elder name, or one sheet written to the request's destination. It then writes each
 * sheet on the thread pool and counts people and files. A failed sheet is added to the summary's
 * failures and the loop moves on, while cancellation stops the whole run. Progress is reported
 * before each sheet and once more at the end, with done equal to total.
 */
using System.Globalization;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;

/// <summary>
/// Default <see cref="IOutsiderExportService"/>: the year's outsiders as fillable sheets for one
/// contact period (<see cref="OutsiderPdfWriter"/>), in one file or one file per responsible elder.
/// Each row carries the person's id as its key, which the import matches back.
/// </summary>
public sealed class OutsiderExportService : IOutsiderExportService
{
    private readonly IOutsiderService _service;

    public OutsiderExportService(IOutsiderService service)
    {
        ArgumentNullException.ThrowIfNull(service);
        _service = service;
    }

    public async Task<OutsiderExportSummary> ExportAsync(
        OutsiderExportRequest request,
        IProgress<ExportProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var rows = _service.List(request.ServiceYear);
        List<(string Responsible, List<OutsiderRow> Rows, string Path)> sheets;
        // Grouping uses the chosen period's elder, so rows with no elder share one sheet under the
        // unassigned label. The folder is created first because every sheet path is built inside
        // it.
        if (request.Layout == OutsiderExportLayout.ByResponsible)
        {
            Directory.CreateDirectory(request.Destination);
            sheets = rows
                .GroupBy(r => r.PeriodOf(request.Period).ResponsibleElderName ?? Strings.OutsidersResponsibleUnassigned)
                .Select(g => (g.Key, g.ToList(), Path.Combine(request.Destination, FileName(g.Key))))
                .ToList();
        }
        else
        {
            // Whole layout gives one sheet with an empty responsible name, so Subtitle adds no
            // suffix and Destination is used as the file path itself.
            sheets = [("", rows.ToList(), request.Destination)];
        }

        var failures = new List<PublisherLoadFailure>();
        int written = 0, files = 0;
        for (var i = 0; i < sheets.Count; i++)
        {
            // Cancellation is checked between sheets and is passed to Task.Run, so a sheet already
            // being written is not interrupted by this loop.
            cancellationToken.ThrowIfCancellationRequested();
            var sheet = sheets[i];
            progress?.Report(new ExportProgress(i, sheets.Count, sheet.Responsible));
            var document = new OutsiderPdfDocument(
                OutsiderPdfColumns.Title,
                Subtitle(request, sheet.Responsible),
                sheet.Rows.Select(r => ToPdfRow(r, request.Period)).ToList(),
                request.ServiceYear,
                request.Period);
            try
            {
                // The counters rise only after Write returns, so a failed sheet adds neither a
                // file nor its rows to the totals.
                await Task.Run(() => OutsiderPdfWriter.Write(sheet.Path, document, request.Password), cancellationToken)
                    .ConfigureAwait(false);
                files++;
                written += sheet.Rows.Count;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // Cancellation is excluded by the filter and propagates. Any other error is kept
                // with the sheet's path and the next sheet is tried.
                failures.Add(new PublisherLoadFailure(sheet.Path, ex.Message));
            }
        }
        // The final report has done equal to total and an empty name, marking the run as finished
        // even when some sheets failed.
        progress?.Report(new ExportProgress(sheets.Count, sheets.Count, ""));
        return new OutsiderExportSummary(written, files, request.Destination, failures);
    }

    private static string Subtitle(OutsiderExportRequest request, string responsible)
    {
        // Any period other than Period2 gets the period-1 label. Example: period 2, year 2024 and
        // an elder name give the period-2 label, then the formatted year, then the name, joined by
        // dots.
        var text = (request.Period == ContactWindow.Period2 ? Strings.OutsidersPeriod2 : Strings.OutsidersPeriod1)
            + " · " + string.Format(Strings.OutsidersDialogContactSectionFormat, request.ServiceYear);
        return responsible.Length == 0 ? text : text + " · " + responsible;
    }

    /// <summary>
    /// Characters that are invalid in file names are removed by splitting the name on them and
    /// joining the pieces back together, so a slash in a name simply disappears.
    /// </summary>
    private static string FileName(string responsible) =>
        $"{OutsiderPdfColumns.Title} - {string.Concat(responsible.Split(Path.GetInvalidFileNameChars()))}.pdf";

    private static OutsiderPdfRow ToPdfRow(OutsiderRow row, int period)
    {
        // The key is the person id in invariant culture, so its text does not depend on the
        // current culture. ContactSucceeded prints ticked only when the stored value is true, so
        // null and false both print unticked. Missing text fields become empty strings.
        var p = row.PeriodOf(period);
        return new OutsiderPdfRow(
            Key: row.Person.Id.ToString(CultureInfo.InvariantCulture),
            FullName: row.Person.FullName,
            RemovalDate: OutsiderDateFormat.Format(row.Person.RemovalDate),
            Notes: row.Person.Notes ?? "",
            Responsible: p.ResponsibleElderName ?? "",
            Deadline: OutsiderDateFormat.Format(p.Deadline),
            ContactInfo: row.Person.ContactInfo ?? "",
            AdditionalInfo: p.AdditionalInfo ?? "",
            ContactSucceeded: p.ContactSucceeded == true,
            ContactDate: OutsiderDateFormat.Format(p.ContactDate));
    }
}
