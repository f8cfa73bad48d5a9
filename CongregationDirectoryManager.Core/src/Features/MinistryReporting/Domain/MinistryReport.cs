using System.Collections.Immutable;

namespace CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;

/// <summary>The ministry report of one month: the congregation's grand total and one card per group.</summary>
public sealed record MinistryReport(
    ServiceMonthSelection Month,
    MinistryGrandTotal Summary,
    ImmutableArray<GroupReport> Groups);
