namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>
/// Imports filled monthly reports: scan and match the rows, preview the user's decisions, write
/// them. A protected file throws <see cref="MonthlyReportPasswordRequiredException"/>; the caller
/// asks for the password and scans again with it in <paramref name="passwords"/> (keyed by path).
/// </summary>
public interface IMonthlyReportImportService
{
    MonthlyReportScanResult Scan(IReadOnlyList<string> filePaths, IReadOnlyDictionary<string, string>? passwords = null);

    MonthlyReportProjection Project(MonthlyReportImportSession session, MonthlyReportDecisions decisions);

    MonthlyReportImportSummary Commit(MonthlyReportImportSession session, MonthlyReportDecisions decisions);
}
