using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

public enum MonthlyReportFormat
{
    Xls,
    Xlsx,
    // The export wizard also offers the PDF form, and both files side by side.
    Pdf,
    Both,
}

/// <summary>
/// Parameters of one export: year, default month ordinal, file format, destination folder and
/// optional password.
/// </summary>
public sealed record MonthlyReportExportRequest(
    int Year,
    int DefaultMonthOrdinal,
    MonthlyReportFormat Format,
    string DestinationFolder,
    string? Password);
