/*
 * Builds the visit sheet models for a service year from the database. Each Build method calls
 * Load, which reads the year's groups, undeleted cards, inactive publishers and inactive group
 * assignments, drops transferred publishers and fixes the counting window through WindowLast.
 * BuildFile turns cards into members sorted by name and lists the auxiliary pioneers per month and
 * the cared-for inactive with their last service year. ToMember marks irregular members, and for
 * regular pioneers Goal measures the counted hours against a pro-rata 600-hour goal. Each Build
 * call runs Load again, so an export that asks for several sheets reads the database several
 * times.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>
/// Implements <see cref="ICoVisitProjectionService"/> over the stored cards. The months counted
/// are those already reported: the months before the current one in the current service year,
/// the whole of a past year, none of a future one.
/// </summary>
public sealed class CoVisitProjectionService : ICoVisitProjectionService
{
    /// <summary>
    /// The yearly pioneer hour goal. Goal and BuildFile both use it, and it is passed on to the
    /// sheet.
    /// </summary>
    internal const int AnnualGoalHours = 600;

    private readonly IDbContextFactory<CdmDbContext> _factory;

    public CoVisitProjectionService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    /// <summary>
    /// Each group sheet holds the cards of its group and the inactive publishers assigned to it for
    /// that year. The file base name is the group label with spaces replaced by underscores.
    /// </summary>
    public IReadOnlyList<CoVisitGroupFile> BuildGroupFiles(int year, bool includeOutOfRangePioneers)
    {
        var data = Load(year);
        return data.Groups.Select(g =>
        {
            var label = ServiceGroupNaming.Label(g.Number);
            var members = data.Cards.Where(c => c.ServiceGroupId == g.Id).ToList();
            var inactive = data.InactiveAssigned.Where(a => a.ServiceGroupId == g.Id).Select(a => a.Publisher).ToList();
            var file = BuildFile(data, label.Replace(' ', '_'), label, members, inactive, includeOutOfRangePioneers);
            // The overseer and assistant are attached as plain members, with no pioneer goal and
            // not marked irregular.
            return new CoVisitGroupFile(g.Number, file with
            {
                Overseer = g.Overseer is null ? null! : Plain(g.Overseer),
                Assistant = g.Assistant is null ? null : Plain(g.Assistant),
            });
        }).ToList();
    }

    public CoVisitFile BuildUngroupedFile(int year)
    {
        var data = Load(year);
        // The ungrouped sheet takes cards with no group, no inactive, and always leaves out
        // out-of-range pioneers.
        return BuildFile(data, "Bez_grupy", "Bez grupy", data.Cards.Where(c => c.ServiceGroupId is null).ToList(), [], false);
    }

    public CoVisitFile BuildInactiveFile(int year)
    {
        var data = Load(year);
        // The inactive sheet has no card members and lists every inactive publisher loaded, not
        // only those assigned to a group.
        return BuildFile(data, "Nieczynni", "Nieczynni", [], data.Inactive, false);
    }

    public CoVisitFile BuildPioneersFile(int year, bool includeOutOfRangePioneers)
    {
        var data = Load(year);
        // The pioneers sheet takes cards with the regular pioneer flag from every group. It always
        // shows goals and never exports cards.
        var pioneers = data.Cards.Where(c => c.Appointments.HasFlag(AppointmentType.RegularPioneer)).ToList();
        return BuildFile(data, "Pionierzy_stali", "Pionierzy stali", pioneers, [], includeOutOfRangePioneers) with
        {
            ShowPioneerGoals = true,
            IncludeS21Cards = false,
        };
    }

    /// <summary>
    /// A member built from the publisher alone: not a pioneer, not irregular, with no goal or year.
    /// </summary>
    private static CoVisitMember Plain(PublisherEntity p) => new(p.IdentityHash, p.DisplayName, false, false);

    private static CoVisitFile BuildFile(
        Data data, string fileBaseName, string title, List<ServiceYearCardEntity> cards,
        List<PublisherEntity> inactive, bool includeOutOfRangePioneers)
    {
        // Pioneers whose period ended before the counted window are dropped unless the caller asks
        // to keep them.
        var members = cards
            .Where(c => includeOutOfRangePioneers || !IsOutOfRangePioneer(c, data.WindowLast))
            .Select(c => ToMember(c, data.WindowLast))
            .OrderBy(m => m.DisplayName, NameCollation.Comparer)
            .ToList();
        // Month ordinals 0 to 11 are checked. A card is listed under month o when its row for o is
        // marked auxiliary pioneer. Months with nobody listed are dropped, and the listing uses
        // the unfiltered cards.
        var aux = Enumerable.Range(0, 12)
            .Select(o => new CoVisitMonth(
                ServiceMonthNames.Map[ServiceMonthOrdinal.FromOrdinal(o)],
                cards.Where(c => c.Months.Any(m => m.ServiceMonth == o && m.AuxiliaryPioneer))
                    .Select(c => c.Publisher.IdentityHash).ToList()))
            .Where(m => m.MemberKeys.Count > 0)
            .ToList();
        // The last service year is the latest year among the publisher's undeleted cards. When the
        // publisher has no card, the inactive card's original year is used instead.
        var caredFor = inactive
            .Select(p => new CoVisitMember(p.IdentityHash, p.DisplayName, false, false,
                LastServiceYear: data.LastServiceYears.GetValueOrDefault(p.Id) ?? p.InactiveCard?.OriginalYear))
            .OrderBy(m => m.DisplayName, NameCollation.Comparer)
            .ToList();
        // Overseer and Assistant are left empty here and only the group builder fills them.
        // Pioneer stats are always on, and the last service year is shown only when someone is
        // cared for.
        return new CoVisitFile(fileBaseName, title, $"Rok służbowy {data.Year}", null!, null, members, caredFor, aux,
            ShowPioneerStats: true, ShowLastServiceYear: caredFor.Count > 0, AnnualGoalHours: AnnualGoalHours);
    }

    /// <summary>A regular pioneer whose pioneer months ended before the months counted so far.</summary>
    private static bool IsOutOfRangePioneer(ServiceYearCardEntity card, int windowLast) =>
        card.Appointments.HasFlag(AppointmentType.RegularPioneer) && card.EffectivePioneerPeriod().EndsBefore(windowLast);

    internal static CoVisitMember ToMember(ServiceYearCardEntity card, int windowLast)
    {
        var isPioneer = card.Appointments.HasFlag(AppointmentType.RegularPioneer);
        // Only months up to windowLast count, so irregularity reflects only the months already
        // reported.
        var counted = card.Months.Where(m => m.ServiceMonth <= windowLast).ToList();
        var bounds = card.Bounds();
        // A member is irregular when any ordinal from 0 to windowLast inside the card's service
        // bounds lacks a Participated row. A missing row counts as not participated. With
        // windowLast at -1 the range is empty, so nobody is irregular.
        var irregular = Enumerable.Range(0, windowLast + 1)
            .Any(o => !ServiceMonthGating.IsOutsideService(bounds, o) && counted.FirstOrDefault(m => m.ServiceMonth == o)?.Participation != ServiceParticipation.Participated);
        return new CoVisitMember(card.Publisher.IdentityHash, card.Publisher.DisplayName, isPioneer, irregular,
            isPioneer ? Goal(card, windowLast) : null);
    }

    /// <summary>
    /// The goal is 600 hours a year, pro rata for the pioneer months; the pace compares the
    /// hours counted with the pro-rata goal of the pioneer months already reported.
    /// </summary>
    internal static CoVisitPioneerGoal Goal(ServiceYearCardEntity card, int windowLast)
    {
        var period = card.EffectivePioneerPeriod();
        // Example: pioneer months 3 through 11 give 9 months, and 600 * 9 / 12 gives a goal of
        // 450. Integer division truncates.
        var spanMonths = period.EffectiveEnd - period.EffectiveStart + 1;
        var goal = AnnualGoalHours * spanMonths / 12;
        // Hours count only from pioneer months already reported. Credited hours are added to
        // service hours to give the current total.
        var months = card.Months.Where(m => period.IsPioneerMonth(m.ServiceMonth) && m.ServiceMonth <= windowLast).ToList();
        var service = months.Sum(m => m.Hours ?? 0);
        var credited = months.Sum(m => m.OtherActivityHours ?? 0);
        var current = service + credited;
        var elapsed = period.MonthsInWindow(windowLast);
        // Example: with 4 elapsed pioneer months the expected figure is 200. 185 hours is below
        // it, but 1850 >= 1800, so the pace is BelowAverage. 170 hours gives 1700 < 1800, so
        // BelowThreshold.
        var expected = AnnualGoalHours * elapsed / 12;
        var pace = current >= expected ? CoVisitPioneerPace.OnTrack
            : current * 10 >= expected * 9 ? CoVisitPioneerPace.BelowAverage
            : CoVisitPioneerPace.BelowThreshold;
        var illness = months.Where(m => m.IllnessDays > 0).ToList();
        var vacation = months.Where(m => m.VacationDays > 0).ToList();
        // Zero guards keep each division defined. Example: 300 service plus 60 credited makes 360
        // of a 450 goal, which gives 80%, 90 remaining, and shares of 83% and 16%, truncated.
        return new CoVisitPioneerGoal(
            period.SpanLabel(), goal, current,
            goal == 0 ? 0 : current * 100 / goal,
            Math.Max(0, goal - current),
            elapsed == 0 ? 0 : current / elapsed,
            service, current == 0 ? 0 : service * 100 / current,
            credited, current == 0 ? 0 : credited * 100 / current,
            illness.Count, illness.Sum(m => m.IllnessDays ?? 0),
            vacation.Count, vacation.Sum(m => m.VacationDays ?? 0),
            pace);
    }

    /// <summary>The last reported month's ordinal of <paramref name="year"/>: -1 before any.</summary>
    internal static int WindowLast(int year, DateOnly today)
    {
        // Example: in the current service year at ordinal 4 the window is 3, so months 0 to 3
        // count. A past year gives 11 (all twelve months) and a future year gives -1 (none).
        var now = ServiceMonthPosition.Of(today);
        return year < now.ServiceYear ? 11 : year > now.ServiceYear ? -1 : now.Ordinal - 1;
    }

    /// <summary>
    /// One year's loaded data, shared by every BuildFile call of a single Build method.
    /// </summary>
    private sealed record Data(
        int Year,
        int WindowLast,
        List<ServiceGroupEntity> Groups,
        List<ServiceYearCardEntity> Cards,
        List<InactiveGroupAssignmentEntity> InactiveAssigned,
        List<PublisherEntity> Inactive,
        Dictionary<int, int?> LastServiceYears);

    private Data Load(int year)
    {
        using var db = _factory.CreateDbContext();
        // The ids of transferred publishers. They are excluded from cards and inactive lists in
        // memory after each query.
        var transferred = db.TransferredPublisherIds();
        var groups = db.ServiceGroups.AsNoTracking().Where(g => g.ServiceYear.Year == year)
            .Include(g => g.Overseer).Include(g => g.Assistant).OrderBy(g => g.Number).ToList();
        // Cards are loaded with their publisher, inactive card and months through a split query.
        // In memory, transferred publishers and those with an undeleted inactive card are dropped,
        // so inactive people never appear as members.
        var cards = db.ServiceYearCards.AsNoTracking()
            .Where(c => !c.IsDeleted && c.ServiceYear.Year == year)
            .Include(c => c.Publisher).ThenInclude(p => p.InactiveCard)
            .Include(c => c.Months)
            .AsSplitQuery().ToList()
            .Where(c => !transferred.Contains(c.PublisherId) && c.Publisher.InactiveCard is not { IsDeleted: false })
            .ToList();
        // Inactive means the publisher has an inactive card that is not deleted, whatever the
        // year.
        var inactive = db.Publishers.AsNoTracking().Include(p => p.InactiveCard)
            .Where(p => p.InactiveCard != null && !p.InactiveCard.IsDeleted).ToList()
            .Where(p => !transferred.Contains(p.Id)).ToList();
        // Assignments of the year whose publisher is no longer inactive are dropped.
        var assigned = db.InactiveGroupAssignments.AsNoTracking().Where(a => a.ServiceYear.Year == year)
            .Include(a => a.Publisher).ThenInclude(p => p.InactiveCard).ToList()
            .Where(a => a.Publisher.InactiveCard is { IsDeleted: false }).ToList();
        // The latest undeleted card year per publisher, taken across all years, for the cared-for
        // inactive lines.
        var lastYears = db.ServiceYearCards.AsNoTracking().Where(c => !c.IsDeleted)
            .GroupBy(c => c.PublisherId)
            .Select(g => new { g.Key, Year = g.Max(c => (int?)c.ServiceYear.Year) })
            .ToDictionary(x => x.Key, x => x.Year);
        // The window uses the machine's local date at the moment of loading.
        return new Data(year, WindowLast(year, DateOnly.FromDateTime(DateTime.Today)), groups, cards, assigned, inactive, lastYears);
    }
}
