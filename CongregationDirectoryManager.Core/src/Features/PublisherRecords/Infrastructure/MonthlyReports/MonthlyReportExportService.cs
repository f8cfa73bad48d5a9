/*
 * Writes one report sheet per service group of a year, listing the group's active publishers, as
 * Excel, PDF or both. ExportAsync checks its arguments and runs Export on a worker thread. Export
 * first calls BuildFiles, which loads everything through one short-lived context, and then writes
 * each file with the writer classes. Progress is reported before each group and once more at the
 * end. A group that fails to write is recorded and the loop moves on, so the summary carries
 * counts and failures rather than throwing.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>
/// Implements <see cref="IMonthlyReportExportService"/>: for each service group of the year, the
/// group's active publishers (transferred and inactive left out) go into one sheet, named after
/// the group and the month, as Excel, PDF form or both.
/// </summary>
public sealed class MonthlyReportExportService : IMonthlyReportExportService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public MonthlyReportExportService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public Task<MonthlyReportExportSummary> ExportAsync(
        MonthlyReportExportRequest request, IProgress<ExportProgress>? progress = null, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentException.ThrowIfNullOrWhiteSpace(request.DestinationFolder);
        // The checks run before Task.Run, so bad arguments throw to the caller rather than into
        // the task. The token passed here only stops a task that has not started yet; Export
        // checks it again before each group.
        return Task.Run(() => Export(request, progress, cancellationToken), cancellationToken);
    }

    private MonthlyReportExportSummary Export(MonthlyReportExportRequest request, IProgress<ExportProgress>? progress, CancellationToken ct)
    {
        // All data is loaded before any file is written. A database or month-index failure
        // therefore throws out of Export and is not recorded as a per-group failure.
        var files = BuildFiles(request.Year, request.DefaultMonthOrdinal);
        Directory.CreateDirectory(request.DestinationFolder);
        var failures = new List<PublisherLoadFailure>();
        int groups = 0, written = 0;
        for (var i = 0; i < files.Count; i++)
        {
            // This check sits outside the try, so cancellation is not caught as a group failure,
            // and a file already being written still finishes.
            ct.ThrowIfCancellationRequested();
            var file = files[i];
            // The index is reported before the group is written, so N groups give reports 0..N-1
            // here and then N of N at the end with an empty label.
            progress?.Report(new ExportProgress(i, files.Count, file.GroupLabel));
            try
            {
                var path = Path.Combine(request.DestinationFolder, file.FileBaseName);
                // Excel is written for every format except Pdf.
                if (request.Format != MonthlyReportFormat.Pdf)
                {
                    MonthlyReportExcelWriter.Write(path + ".xlsx", file, request.Password);
                    written++;
                }

                // With Both, each group yields two files and written goes up by 2.
                if (request.Format is MonthlyReportFormat.Pdf or MonthlyReportFormat.Both)
                {
                    MonthlyReportPdfWriter.Write(path + ".pdf", file, request.Password);
                    written++;
                }

                // groups counts only groups whose files were all written. If the PDF step throws
                // after Excel succeeded, the .xlsx stays on disk and is already counted in
                // written.
                groups++;
            }
            catch (Exception ex)
            {
                // Only the message is kept, so the remaining groups still export.
                failures.Add(new PublisherLoadFailure(file.GroupLabel, ex.Message));
            }
        }

        progress?.Report(new ExportProgress(files.Count, files.Count, ""));
        return new MonthlyReportExportSummary(groups, written, request.DestinationFolder, failures);
    }

    /// <summary>One file per group of the year, in group order, members sorted by name.</summary>
    internal List<MonthlyReportFile> BuildFiles(int year, int monthOrdinal)
    {
        using var db = _factory.CreateDbContext();
        var transferred = db.TransferredPublisherIds();
        var groups = db.ServiceGroups.AsNoTracking()
            .Where(g => g.ServiceYear.Year == year)
            .Include(g => g.Overseer)
            .OrderBy(g => g.Number)
            .ToList();
        // Cards without a group are excluded in SQL. The second Where runs in memory after ToList:
        // it drops transferred publishers and those with a non-deleted inactive card, while a
        // deleted inactive card or no card keeps the publisher.
        var cards = db.ServiceYearCards.AsNoTracking()
            .Where(c => !c.IsDeleted && c.ServiceYear.Year == year && c.ServiceGroupId != null)
            .Include(c => c.Publisher).ThenInclude(p => p.InactiveCard)
            .ToList()
            .Where(c => !transferred.Contains(c.PublisherId) && c.Publisher.InactiveCard is not { IsDeleted: false })
            .ToList();

        // The ordinal indexes MonthNames directly, so an out-of-range value throws before any file
        // exists.
        var month = MonthlyReportColumns.MonthNames[monthOrdinal];
        // Every group of the year gets a file, even one with no rows. Spaces in the label become
        // underscores in the file name, and a missing overseer gives an empty name.
        return groups.Select(g => new MonthlyReportFile(
                $"Sprawozdanie_{ServiceGroupNaming.Label(g.Number).Replace(' ', '_')}_{month}",
                ServiceGroupNaming.Label(g.Number),
                g.Overseer?.DisplayName ?? "",
                year,
                monthOrdinal,
                cards.Where(c => c.ServiceGroupId == g.Id)
                    .Select(c => new MonthlyReportRow(c.Publisher.IdentityHash, c.Publisher.DisplayName,
                        c.Appointments.HasFlag(AppointmentType.RegularPioneer)))
                    .OrderBy(r => r.DisplayName, NameCollation.Comparer)
                    .ToList()))
            .ToList();
    }
}
