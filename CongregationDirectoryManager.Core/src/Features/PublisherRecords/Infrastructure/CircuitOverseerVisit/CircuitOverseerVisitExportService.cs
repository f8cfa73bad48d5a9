/*
 * Exports the circuit overseer visit sheets of one service year into a folder. ExportAsync checks
 * the request and runs ExportCoreAsync on the thread pool. ExportCoreAsync gathers the sheet
 * models from the projection service: the group sheets first, then the optional ungrouped,
 * inactive and pioneers sheets, in that order. It writes each sheet with CoVisitPdfWriter. For
 * sheets that carry S-21 cards, it exports each member's card through the kartoteka export service
 * into a subfolder named after the sheet. Failures are collected per sheet and per card and do not
 * stop the run.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>
/// Implements <see cref="ICircuitOverseerVisitExportService"/>: one PDF sheet per group, each
/// followed by the S-21 cards of its members in a folder of the same name; the ungrouped,
/// inactive and pioneer sheets when asked.
/// </summary>
public sealed class CircuitOverseerVisitExportService : ICircuitOverseerVisitExportService
{
    private readonly ICoVisitProjectionService _projection;
    private readonly IKartotekaExportService _cards;

    public CircuitOverseerVisitExportService(ICoVisitProjectionService projection, IKartotekaExportService cards)
    {
        ArgumentNullException.ThrowIfNull(projection);
        ArgumentNullException.ThrowIfNull(cards);
        _projection = projection;
        _cards = cards;
    }

    public Task<CircuitOverseerVisitExportSummary> ExportAsync(
        CircuitOverseerVisitExportRequest request, IProgress<ExportProgress>? progress = null, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        // The destination must be non-blank before any work starts, because every sheet and card
        // path is combined from it.
        ArgumentException.ThrowIfNullOrWhiteSpace(request.DestinationFolder);
        return Task.Run(() => ExportCoreAsync(request, progress, cancellationToken), cancellationToken);
    }

    private async Task<CircuitOverseerVisitExportSummary> ExportCoreAsync(
        CircuitOverseerVisitExportRequest request, IProgress<ExportProgress>? progress, CancellationToken ct)
    {
        var files = _projection.BuildGroupFiles(request.Year, request.IncludeInactivePioneers).Select(g => g.File).ToList();
        if (request.IncludeUngroupedFile) files.Add(_projection.BuildUngroupedFile(request.Year));
        // The inactive sheet never gets card exports, whatever the projection set on it.
        if (request.IncludeInactiveFile) files.Add(_projection.BuildInactiveFile(request.Year) with { IncludeS21Cards = false });
        if (request.IncludePioneersFile) files.Add(_projection.BuildPioneersFile(request.Year, request.IncludeInactivePioneers));
        // ForCircuitOverseer can only turn goal figures on for every sheet. A sheet that already
        // shows them keeps them when the flag is false.
        files = files.Select(f => f with { ShowPioneerGoals = f.ShowPioneerGoals || request.ForCircuitOverseer }).ToList();

        Directory.CreateDirectory(request.DestinationFolder);
        var failures = new List<PublisherLoadFailure>();
        int written = 0, cards = 0;
        for (var i = 0; i < files.Count; i++)
        {
            ct.ThrowIfCancellationRequested();
            var file = files[i];
            progress?.Report(new ExportProgress(i, files.Count, file.Title));
            try
            {
                // A sheet whose write fails is recorded under its base name, and `continue` skips
                // its card folder entirely.
                CoVisitPdfWriter.Write(Path.Combine(request.DestinationFolder, file.FileBaseName + ".pdf"), file, request.Password);
                written++;
            }
            catch (Exception ex)
            {
                failures.Add(new PublisherLoadFailure(file.FileBaseName, ex.Message));
                continue;
            }

            if (!file.IncludeS21Cards)
                continue;
            // The card folder is created inside the per-member try, so a sheet with no members
            // leaves no folder behind.
            var folder = Path.Combine(request.DestinationFolder, file.FileBaseName);
            foreach (var member in file.Members)
            {
                try
                {
                    Directory.CreateDirectory(folder);
                    var name = KartotekaExportService.BuildFileName(null, member.DisplayName, member.IsRegularPioneer);
                    // Each card is awaited in turn, so cards are written one at a time, in the
                    // sheet's member order.
                    await _cards.ExportPublisherAsync(member.Key, request.Year, Path.Combine(folder, name), ct);
                    cards++;
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    // A card failure is recorded under the member's display name and the next
                    // member is tried. Cancellation is excluded by the filter and ends the export.
                    failures.Add(new PublisherLoadFailure(member.DisplayName, ex.Message));
                }
            }
        }

        // The final report marks completion, with done equal to total and an empty title.
        progress?.Report(new ExportProgress(files.Count, files.Count, ""));
        return new CircuitOverseerVisitExportSummary(written, cards, request.DestinationFolder, failures);
    }
}
