namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

public enum MonthlyReportRowAction
{
    /// <summary>Write the row's values into the target publisher's month.</summary>
    Write,

    Skip,
}
