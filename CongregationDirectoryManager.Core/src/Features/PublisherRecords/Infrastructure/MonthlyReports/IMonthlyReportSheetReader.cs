namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>Reads a filled monthly-report sheet (Excel or PDF form) as raw cells.</summary>
public interface IMonthlyReportSheetReader
{
    MonthlyReportSheetData Read(string filePath, string? password = null);
}
