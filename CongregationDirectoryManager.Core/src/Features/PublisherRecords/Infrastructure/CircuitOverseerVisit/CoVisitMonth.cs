namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>The auxiliary pioneers of one month, by member key.</summary>
public sealed record CoVisitMonth(string MonthLabel, IReadOnlyList<string> MemberKeys);
