/*
 * Chooses the Excel or PDF reader by file extension, compared case-insensitively, and passes the
 * path and optional password through unchanged.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

public sealed class MonthlyReportSheetReader : IMonthlyReportSheetReader
{
    private readonly ExcelMonthlyReportReader _excel;
    private readonly PdfMonthlyReportReader _pdf;

    public MonthlyReportSheetReader(ExcelMonthlyReportReader excel, PdfMonthlyReportReader pdf)
    {
        _excel = excel;
        _pdf = pdf;
    }

    public MonthlyReportSheetData Read(string filePath, string? password = null)
    {
        var extension = Path.GetExtension(filePath);
        if (extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
        {
            return _pdf.Read(filePath, password);
        }

        // Both .xlsx and .xls go to the Excel reader. Any other extension, including none, throws
        // a format exception that names it.
        if (extension.Equals(".xlsx", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".xls", StringComparison.OrdinalIgnoreCase))
        {
            return _excel.Read(filePath, password);
        }

        throw new MonthlyReportFormatException($"Nieobsługiwany format pliku: {extension}");
    }
}
