namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>Exports stored cards as S-21 PDF files: one publisher, or a whole service year.</summary>
public interface IKartotekaExportService
{
    Task ExportPublisherAsync(string publisherKey, int year, string destinationFilePath, CancellationToken cancellationToken = default);

    Task<ExportSummary> ExportServiceYearAsync(
        int year,
        string destinationFolder,
        bool includeInactive,
        IProgress<ExportProgress>? progress = null,
        CancellationToken cancellationToken = default);
}
