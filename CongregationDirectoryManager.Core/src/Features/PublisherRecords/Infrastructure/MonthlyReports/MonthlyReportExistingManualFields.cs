namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>The fields a report sheet does not carry, as already stored for the month (as text).</summary>
public sealed record MonthlyReportExistingManualFields(
    string IllnessDays,
    string VacationDays,
    string OtherActivityHours,
    string OtherActivityDescription);
