/*
 * Declares a three-step outsider import. ScanAsync reads the given files into a scan result,
 * optionally using a password and reporting progress. Project builds a preview from a session, and
 * Commit applies that session and returns a summary.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;

public interface IOutsiderImportService
{
    Task<OutsiderScanResult> ScanAsync(
        IReadOnlyList<string> filePaths,
        string? password = null,
        IProgress<ExportProgress>? progress = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Read-only projection of the import preview table. No DB writes.
    /// </summary>
    OutsiderImportProjection Project(OutsiderImportSession session);

    OutsiderImportSummary Commit(OutsiderImportSession session);
}

public enum OutsiderMatchStatus
{
    Matched,
    Unmatched,
}
