/*
 * Holds the contents of one visit file as an immutable record: titles, overseer, optional
 * assistant, member lists, auxiliary pioneers per month and display flags.
 */
using System.Collections.Generic;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>
/// Unless a caller passes other values, pioneer goals stay hidden, IncludeS21Cards is true and
/// AnnualGoalHours is 600.
/// </summary>
public sealed record CoVisitFile(string FileBaseName, string Title, string Subtitle,
    CoVisitMember Overseer, CoVisitMember? Assistant,
    IReadOnlyList<CoVisitMember> Members,
    IReadOnlyList<CoVisitMember> CaredForInactive,
    IReadOnlyList<CoVisitMonth> AuxiliaryPioneersByMonth,
    bool ShowPioneerStats,
    bool ShowLastServiceYear,
    bool ShowPioneerGoals = false,
    string? AsOfMonthLabel = null,
    bool IncludeS21Cards = true,
    int AnnualGoalHours = 600);
