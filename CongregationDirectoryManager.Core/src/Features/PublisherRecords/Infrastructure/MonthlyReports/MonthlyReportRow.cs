namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>One member line of an empty monthly-report sheet; the key goes to the hidden column.</summary>
public sealed record MonthlyReportRow(string Key, string DisplayName, bool IsRegularPioneer);
