namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>A stored publisher a report row can be written to.</summary>
public sealed record MonthlyReportPublisher(string Key, string DisplayName);
