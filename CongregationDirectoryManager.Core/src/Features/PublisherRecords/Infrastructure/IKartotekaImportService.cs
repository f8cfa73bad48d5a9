namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// Imports a folder of S-21 cards (the kartoteka) as the congregation's records: a read-only
/// scan the import wizard reviews, then the commit of the user's decisions.
/// </summary>
public interface IKartotekaImportService
{
    Task<ImportScanResult> ScanAsync(
        string rootDirectory,
        IProgress<ImportProgress>? progress = null,
        CancellationToken cancellationToken = default);

    Task<ImportCommitSummary> CommitAsync(
        ImportSession session,
        ImportDecisions decisions,
        IProgress<ImportProgress>? progress = null,
        CancellationToken cancellationToken = default);
}
