namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>
/// One person on a visit sheet. <see cref="Goal"/> is set for regular pioneers only;
/// <see cref="LastServiceYear"/> for inactive members only.
/// </summary>
public sealed record CoVisitMember(
    string Key,
    string DisplayName,
    bool IsRegularPioneer,
    bool IsIrregular,
    CoVisitPioneerGoal? Goal = null,
    int? LastServiceYear = null);
