namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>How a report row found its publisher: by key or a single name, several names, or none.</summary>
public enum MonthlyReportMatchStatus
{
    Matched,
    Ambiguous,
    Unmatched,
}
