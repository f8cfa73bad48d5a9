using System;
using System.Collections.Generic;
using System.Linq;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.CongregationAnalysis.Application;

/// <summary>
/// A single congregation member, reduced to the two things the pages need: the name and its key.
/// </summary>
public sealed class CongregationAnalysisMemberViewModel
{
    public CongregationAnalysisMemberViewModel(string displayName, string key, string? note = null)
    {
        DisplayName = displayName;
        Key = key;
        Note = note;
    }

    public string DisplayName { get; }
    public string Key { get; }

    /// <summary>An optional second note under the name — the last-service year of a cared-for-but-inactive
    /// member. Null for the ordinary publisher rows.</summary>
    public string? Note { get; }
    /// <summary>
    /// An empty note counts as no note, the same as null.
    /// </summary>
    public bool HasNote => !string.IsNullOrEmpty(Note);
}

/// <summary>One regular pioneer and their service-year goal figures — a progress bar showing how
/// the hours count against the goal (coloured by the pace verdict), a caption with hours, goal,
/// percent and remaining hours, and one caption with the stats: average hours a month, the share
/// of the service hours, plus credited hours, sick and leave days.</summary>
public sealed class CongregationAnalysisPioneerViewModel
{
    public CongregationAnalysisPioneerViewModel(CoVisitMember member)
    {
        ArgumentNullException.ThrowIfNull(member);
        // Every regular pioneer row must carry goal figures; a member without them throws here and
        // stops the whole group from building.
        var goal = member.Goal ?? throw new ArgumentException("A pioneer row requires goal figures.", nameof(member));

        DisplayName = member.DisplayName;
        Key = member.Key;
        SpanLabel = goal.SpanLabel;
        GoalHours = goal.GoalHours;
        CurrentHours = goal.CurrentHours;
        // Caps the bar at the goal so an exceeded goal shows full rather than overflowing, e.g.
        // goal 600 with 640 hours gives 600.
        BarValue = Math.Min(goal.GoalHours, goal.CurrentHours);
        // At most one of the three flags is set. A pace value outside these three leaves all of
        // them false, so the bar gets no verdict colour.
        BarIsGood = goal.Pace == CoVisitPioneerPace.OnTrack;
        BarIsAvg = goal.Pace == CoVisitPioneerPace.BelowAverage;
        BarIsBelow = goal.Pace == CoVisitPioneerPace.BelowThreshold;
        CaptionText = string.Format(
            Strings.CongregationAnalysisGoalCaptionFormat,
            N(goal.CurrentHours), N(goal.GoalHours), N(goal.Percent), N(goal.RemainingHours));

        // One stats caption, assembled from catalog pieces: the average per month and the share
        // of the service hours, then the credited hours with their share and the illness/leave
        // days, each only when present.
        var stats = string.Format(Strings.CongregationAnalysisStatsFormat,
            N(goal.AverageHoursPerMonth), N(goal.ServiceHours), N(goal.ServiceSharePercent));
        // Sections whose count is zero or negative are left out of the caption entirely, so a
        // pioneer with no credit, illness or leave gets only the average/share part.
        if (goal.CreditedHours > 0)
            stats += string.Format(Strings.CongregationAnalysisStatsAdditionalFormat,
                N(goal.CreditedHours), N(goal.AdditionalSharePercent));
        if (goal.IllnessCount > 0)
            stats += string.Format(Strings.CongregationAnalysisStatsIllnessFormat,
                N(goal.IllnessCount), N(goal.IllnessDaysTotal));
        if (goal.VacationCount > 0)
            stats += string.Format(Strings.CongregationAnalysisStatsVacationFormat,
                N(goal.VacationCount), N(goal.VacationDaysTotal));
        StatsText = stats;
    }

    public string DisplayName { get; }
    public string Key { get; }
    public string SpanLabel { get; }
    public int GoalHours { get; }
    public int CurrentHours { get; }

    /// <summary>The row's range value — the hours done, capped at the goal so a met goal shows full.</summary>
    public int BarValue { get; }

    /// <summary>The row's pace verdict selects the bar's colour.</summary>
    public bool BarIsGood { get; }
    public bool BarIsAvg { get; }
    public bool BarIsBelow { get; }

    /// <summary>The hours / goal / percent caption beside the bar.</summary>
    public string CaptionText { get; }

    /// <summary>The stats caption under it: average per month, share of the service hours,
    /// credited hours, sick/leave days.</summary>
    public string StatsText { get; }

    /// <summary>
    /// Invariant culture keeps the numbers free of the current culture's formatting; only the
    /// catalog format strings are localized.
    /// </summary>
    private static string N(int value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
}

/// <summary>
/// The congregation part one circuit overseer's service group adds to its report — pioneers,
/// publishers, irregulars, auxiliary pioneers and cared-for inactive members, fully reduced to
/// what the pages render. A missing overseer or assistant shows the canonical "not assigned" note.
/// </summary>
public sealed class CongregationAnalysisGroupViewModel
{
    /// <summary>The canonical placeholder for a missing overseer or assistant — one note for both,
    /// since the overseer and his deputy are assignments rather than part of the publisher lists.</summary>
    private const string NotAssigned = "— nie przydzielono —";

    public CongregationAnalysisGroupViewModel(
        CoVisitGroupFile groupFile, bool pagingEnabled, int pageSize)
    {
        ArgumentNullException.ThrowIfNull(groupFile);
        var file = groupFile.File;

        Number = groupFile.Number;
        Title = file.Title;

        HasOverseer = file.Overseer is not null;
        // The display falls back to the placeholder while the key stays null; views should test
        // HasOverseer rather than the text.
        OverseerDisplay = file.Overseer?.DisplayName ?? NotAssigned;
        OverseerKey = file.Overseer?.Key;

        HasAssistant = file.Assistant is not null;
        // Same fallback as the overseer: placeholder text, null key.
        AssistantDisplay = file.Assistant?.DisplayName ?? NotAssigned;
        AssistantKey = file.Assistant?.Key;

        // Resolves an auxiliary pioneer's month entry to its name by the Ordinal member key.
        var byKey = file.Members.Concat(file.CaredForInactive)
            .ToDictionary(m => m.Key, m => m.DisplayName, StringComparer.Ordinal);

        // Pioneers keep the file's order and are not sorted by name like the publisher and
        // irregular lists.
        Pioneers = file.Members.Where(m => m.IsRegularPioneer)
            .Select(m => new CongregationAnalysisPioneerViewModel(m)).ToList();
        PioneersHeader = string.Format(
            Strings.CongregationAnalysisPioneersHeaderFormat, N(Pioneers.Count));

        // The publisher list holds every member, pioneers and irregulars included, so
        // PublisherCount is the full group size.
        var publishers = file.Members
            .OrderBy(m => m.DisplayName, NameCollation.Comparer)
            .Select(m => new CongregationAnalysisMemberViewModel(m.DisplayName, m.Key))
            .ToList();
        PublisherCount = publishers.Count;
        PublishersHeader = string.Format(
            Strings.CongregationAnalysisPublishersHeaderFormat, N(publishers.Count));
        // Paging wraps the full sorted list; the header count above always reflects all
        // publishers, not the visible page.
        PublishersPage = new PagedView<CongregationAnalysisMemberViewModel>(
            publishers, pagingEnabled, pageSize);

        Irregular = file.Members.Where(m => m.IsIrregular)
            .OrderBy(m => m.DisplayName, NameCollation.Comparer)
            .Select(m => new CongregationAnalysisMemberViewModel(m.DisplayName, m.Key))
            .ToList();
        IrregularHeader = string.Format(
            Strings.CongregationAnalysisIrregularHeaderFormat, N(Irregular.Count));

        AuxByMonth = file.AuxiliaryPioneersByMonth
            .Select(month => new CongregationAnalysisAuxMonthViewModel(
                month.MonthLabel,
                month.MemberKeys.Where(byKey.ContainsKey)
                    .Select(k => new CongregationAnalysisMemberViewModel(byKey[k], k))
                    .ToList()))
            .ToList();

        // Inactive members keep the file's order. The note exists only when a last service year is
        // known, so HasNote is false otherwise.
        CaredForInactive = file.CaredForInactive
            .Select(m => new CongregationAnalysisMemberViewModel(m.DisplayName, m.Key,
                m.LastServiceYear is { } year
                    ? string.Format(Strings.CongregationAnalysisLastServiceYearFormat, N(year))
                    : null))
            .ToList();
        CaredForInactiveHeader = string.Format(
            Strings.CongregationAnalysisCaredForInactiveHeaderFormat, N(CaredForInactive.Count));
    }

    public int Number { get; }
    public string Title { get; }

    public bool HasOverseer { get; }
    public string OverseerDisplay { get; }
    public string? OverseerKey { get; }

    public bool HasAssistant { get; }
    public string AssistantDisplay { get; }
    public string? AssistantKey { get; }

    public IReadOnlyList<CongregationAnalysisPioneerViewModel> Pioneers { get; }
    public bool HasPioneers => Pioneers.Count > 0;
    public string PioneersHeader { get; }

    public int PublisherCount { get; }
    public string PublishersHeader { get; }

    /// <summary>The publisher list, paged; <see cref="ApplyPaging"/> re-feeds it.</summary>
    public PagedView<CongregationAnalysisMemberViewModel> PublishersPage { get; }

    public IReadOnlyList<CongregationAnalysisMemberViewModel> Irregular { get; }
    public bool HasIrregular => Irregular.Count > 0;
    public string IrregularHeader { get; }

    public IReadOnlyList<CongregationAnalysisAuxMonthViewModel> AuxByMonth { get; }
    public bool HasAux => AuxByMonth.Count > 0;

    /// <summary>The cared-for-but-inactive members, with the last service year as their note.</summary>
    public IReadOnlyList<CongregationAnalysisMemberViewModel> CaredForInactive { get; }
    public bool HasCaredForInactive => CaredForInactive.Count > 0;
    public string CaredForInactiveHeader { get; }

    /// <summary>
    /// Re-pages the same publisher list in place; the list, its order and the headers are
    /// unchanged.
    /// </summary>
    public void ApplyPaging(bool enabled, int pageSize) =>
        PublishersPage.SetPaging(enabled, pageSize);

    /// <summary>
    /// Same invariant formatting as the pioneer rows, so counts in headers and notes render
    /// identically under any culture.
    /// </summary>
    private static string N(int value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
