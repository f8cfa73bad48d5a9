/*
 * Declares an asynchronous outsider export that takes a request, optional progress and
 * cancellation and returns a summary; the layout enum picks one combined export or one per
 * assigned elder.
 */
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;

public interface IOutsiderExportService
{
    Task<OutsiderExportSummary> ExportAsync(
        OutsiderExportRequest request,
        IProgress<ExportProgress>? progress = null,
        CancellationToken cancellationToken = default);
}

public enum OutsiderExportLayout
{
    /// <summary>All people in a single export.</summary>
    Whole,

    /// <summary>One export per assigned elder.</summary>
    ByResponsible,
}
