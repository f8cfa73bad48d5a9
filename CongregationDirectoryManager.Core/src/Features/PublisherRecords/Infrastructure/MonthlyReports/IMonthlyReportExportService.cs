using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>Writes one empty monthly-report file per service group for a month.</summary>
public interface IMonthlyReportExportService
{
    Task<MonthlyReportExportSummary> ExportAsync(
        MonthlyReportExportRequest request,
        IProgress<ExportProgress>? progress = null,
        CancellationToken cancellationToken = default);
}
