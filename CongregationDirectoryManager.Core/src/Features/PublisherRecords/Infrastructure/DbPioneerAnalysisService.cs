/*
 * Builds the yearly regular-pioneer analysis from stored service-year cards and keeps a reviewer
 * annotation per publisher and year. Build reads the goal settings and the year's cards, runs each
 * qualifying card through PioneerAnalysisCalculator, adds illness and vacation summaries, then
 * merges the stored annotation to choose the effective status and warnings. LastReportedMonth
 * finds the latest month with reported activity. The three annotation setters all go through
 * Mutate, which creates, updates or deletes the single annotation row. Every method opens and
 * disposes its own context, so nothing is cached between calls.
 */
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// Database-backed pioneer-analysis engine. Builds the yearly analysis
/// from the stored monthly records and keeps the reviewer's annotations
/// per publisher and service year.
/// </summary>
public sealed class DbPioneerAnalysisService : IPioneerAnalysisService
{
    /// <summary>
    /// Each call creates a short-lived context from this factory instead of holding one, so
    /// concurrent calls never share change tracking.
    /// </summary>
    private readonly IDbContextFactory<CdmDbContext> _factory;
    /// <summary>
    /// The goal settings are read again on every Build, so changed settings take effect on the next
    /// analysis without a restart.
    /// </summary>
    private readonly ISettingsStore _settingsStore;

    public DbPioneerAnalysisService(
        IDbContextFactory<CdmDbContext> factory, ISettingsStore settingsStore)
    {
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(settingsStore);
        _factory = factory;
        _settingsStore = settingsStore;
    }

    public PioneerAnalysisSnapshot Build(
        int serviceYear, int windowLastOrdinal, bool includeEnded = false)
    {
        using var db = _factory.CreateDbContext();
        // Out-of-range windows are pulled into 0..LastWindowOrdinal; for example, -3 becomes 0.
        // The clamped value is also what the snapshot reports, not the raw argument.
        var windowLast = Math.Clamp(windowLastOrdinal, 0, PioneerAnalysisCalculator.LastWindowOrdinal);
        var settings = new PioneerGoalSettings(
            _settingsStore.Get<int>(AppSettingKeys.PioneerAnnualGoal),
            _settingsStore.Get<int>(AppSettingKeys.PioneerContinuationThreshold),
            _settingsStore.Get<int>(AppSettingKeys.PioneerMonthlyReference));

        var yearEntity = db.ServiceYears.AsNoTracking()
            .FirstOrDefault(y => y.Year == serviceYear);
        // An unknown year yields an empty snapshot rather than an exception, unlike Mutate, which
        // throws for a missing year.
        if (yearEntity is null)
            return PioneerAnalysisSnapshot.Empty(serviceYear, windowLast);

        // Split query: joining the month collections into one query
        // fans the year's months out per included row.
        var cards = db.ServiceYearCards.AsNoTracking()
            .IncludingRemoved()
            .Where(c => c.ServiceYearId == yearEntity.Id)
            .Include(c => c.Publisher)
            .Include(c => c.ServiceGroup)
            .Include(c => c.Months)
            .AsSplitQuery()
            .ToList()
            // Only cards with a publisher and a regular pioneer
            // appointment are analysed.
            .Where(c => c.Publisher is not null &&
                        c.Appointments.HasFlag(AppointmentType.RegularPioneer))
            .ToList();

        // ToDictionary throws if two annotations share a PublisherId, so at most one annotation
        // may exist per publisher and year; Mutate keeps that by updating the existing row.
        var annotations = db.PioneerAnalyses.AsNoTracking()
            .Where(a => a.ServiceYearId == yearEntity.Id)
            .ToList()
            .ToDictionary(a => a.PublisherId);

        // Cards without a service group sort after every numbered group because they get
        // int.MaxValue; within a group, names are ordered by NameCollation.Comparer.
        var ordered = cards
            .OrderBy(c => c.ServiceGroup?.Number ?? int.MaxValue)
            .ThenBy(c => c.Publisher.DisplayName, NameCollation.Comparer)
            .ToList();

        var rows = new List<PioneerAnalysisRow>(ordered.Count);
        foreach (var card in ordered)
        {
            var period = card.EffectivePioneerPeriod();

            var months = card.Months.Select(m => new PioneerMonthInput(
                m.ServiceMonth,
                m.Hours,
                m.OtherActivityHours,
                m.Participation)).ToList();

            var comp = PioneerAnalysisCalculator.Compute(months, windowLast, period, settings);

            // A card whose pioneer period has no active month in the computed window produces no
            // row at all, even with includeEnded set.
            if (comp.ActivePioneerMonths == 0) continue;

            // A period that ended before the window's last month stays
            // out unless the caller asks for ended periods.
            var ended = period.EndsBefore(windowLast);
            if (ended && !includeEnded) continue;

            // Illness days in pioneer months inside the current window,
            // summarised per half-year.
            var illnessBlocks = card.Months
                .Where(m => m.IllnessDays is > 0 &&
                            period.IsPioneerMonth(m.ServiceMonth) &&
                            m.ServiceMonth <= windowLast)
                .Select(m => (m.ServiceMonth, m.IllnessDays!.Value))
                .ToList();
            // The pattern "is > 0" rejects both null and zero days. For example, with 3 illness
            // days in month 2, 5 in month 4 and a window ending at 6, there are two blocks,
            // illnessMonths is 2 and illnessDays is 8.
            var illnessDetail = PioneerIllnessSummary.ByHalfYear(illnessBlocks);
            var illnessMonths = illnessBlocks.Count;
            var illnessDays = illnessBlocks.Sum(m => m.Item2);

            // Vacation days, counted and summarised the same way.
            var vacationBlocks = card.Months
                .Where(m => m.VacationDays is > 0 &&
                            period.IsPioneerMonth(m.ServiceMonth) &&
                            m.ServiceMonth <= windowLast)
                .Select(m => (m.ServiceMonth, m.VacationDays!.Value))
                .ToList();
            var vacationDetail = PioneerIllnessSummary.ByHalfYear(vacationBlocks);
            var vacationMonths = vacationBlocks.Count;
            var vacationDays = vacationBlocks.Sum(m => m.Item2);

            PioneerAnalysisEntity? annotation;
            // A missing annotation leaves this null, so both flags fall back to false and there is
            // no override.
            annotations.TryGetValue(card.PublisherId, out annotation);
            var special = annotation?.SpecialConsideration ?? false;
            var limited = annotation?.LimitedCircumstances ?? false;
            var annotationStatus = annotation?.StatusOverride;

            // A status override wins; otherwise limited circumstances,
            // then special consideration, then the computed status.
            // Either exception suppresses the below-reference and
            // below-threshold warnings.
            var exceptionKind = limited || special;
            // The status override only replaces the displayed status. The warnings below still
            // depend on the two flags, so an override alone does not silence them. For example,
            // limited set with no override gives OgraniczoneMozliwosci and no warnings, whatever
            // the computed status is.
            PioneerAnalysisStatus effective;
            if (annotationStatus is { } standing)
                effective = standing;
            else if (limited)
                effective = PioneerAnalysisStatus.OgraniczoneMozliwosci;
            else if (special)
                effective = PioneerAnalysisStatus.OkazanoSzczegolneWzgledy;
            else
                effective = comp.ComputedStatus;

            // Cards with no service group are labelled with a dash rather than an empty string.
            var groupLabel = card.ServiceGroup is { } g
                ? ServiceGroupNaming.Label(g.Number)
                : "—";

            // The year-end threshold warning is raised only when the window reaches
            // LastWindowOrdinal, so partial-year windows never show it. The override-present
            // column is true whenever any override is stored, even one equal to the computed
            // status.
            rows.Add(new PioneerAnalysisRow(
                card.PublisherId,
                card.Publisher.IdentityHash,
                card.Publisher.DisplayName,
                groupLabel,
                comp.ServiceHoursYtd,
                comp.CreditedHoursYtd,
                comp.ThresholdSumYtd,
                comp.ActivePioneerMonths,
                comp.ReportedMonths,
                comp.AveragePerMonth,
                comp.ForecastYearEnd,
                comp.ProratedThreshold,
                comp.ProratedGoal,
                comp.ComputedStatus,
                effective,
                special,
                limited,
                annotationStatus is not null,
                comp.IsBelowReference && !exceptionKind,
                comp.IsBelowYearEndThreshold && !exceptionKind && windowLast == PioneerAnalysisCalculator.LastWindowOrdinal,
                annotation?.HelpConversationDate,
                annotation?.HelpConversationNotes,
                period.SpanLabel(),
                illnessDetail,
                illnessMonths,
                illnessDays,
                vacationDetail,
                vacationMonths,
                vacationDays,
                ended,
                comp.UnreportedMonths,
                comp.WindowTargetHours,
                comp.RequiredAveragePerRemainingMonth,
                comp.AverageShortfall));
        }

        return new PioneerAnalysisSnapshot(serviceYear, windowLast, rows);
    }

    /// <summary>
    /// Latest month (0-11) of the year in which a regular pioneer reported
    /// hours or other activity. Null when the year does not exist or has
    /// no such reports.
    /// </summary>
    public int? LastReportedMonth(int serviceYear)
    {
        using var db = _factory.CreateDbContext();
        var yearEntity = db.ServiceYears.AsNoTracking()
            .FirstOrDefault(y => y.Year == serviceYear);
        // A missing year and a year with no reports both return null, so callers cannot tell the
        // two apart.
        if (yearEntity is null) return null;

        // A month counts as reported when either hours or other-activity hours is non-null, so an
        // explicit zero counts. The pioneer appointment is checked per card after loading.
        var ordinals = db.ServiceYearCards.AsNoTracking()
            .Where(c => c.ServiceYearId == yearEntity.Id)
            // SQLite cannot translate the nested month projection (it needs APPLY), so the cards
            // and their months are loaded first.
            .Include(c => c.Months)
            .AsEnumerable()
            .SelectMany(c => c.Months
                .Where(m => m.Hours != null || m.OtherActivityHours != null)
                .Select(m => new { c.Appointments, m.ServiceMonth }))
            .ToList()
            .Where(x => x.Appointments.HasFlag(AppointmentType.RegularPioneer))
            .Select(x => x.ServiceMonth)
            .Where(o => o >= 0 && o <= 11)
            .ToList();

        // This is the highest valid ordinal, not the count of months: reports in months 0, 3 and 7
        // give 7. Ordinals outside 0..11 are dropped before the maximum is taken.
        return ordinals.Count == 0 ? null : ordinals.Max();
    }

    // --- Annotation mutations ---------------------------------------

    public void SetFlags(
        int serviceYear, int publisherId, bool specialConsideration, bool limitedCircumstances)
        => Mutate(serviceYear, publisherId, row =>
        {
            // Both flags are written together, so a caller must pass the current value of
            // whichever flag it does not intend to change.
            row.SpecialConsideration = specialConsideration;
            row.LimitedCircumstances = limitedCircumstances;
        });

    public void SetStatusOverride(
        int serviceYear, int publisherId, PioneerAnalysisStatus? status)
        => Mutate(serviceYear, publisherId, row => row.StatusOverride = status);

    public void SetHelpConversation(
        int serviceYear, int publisherId, DateTime? date, string? notes)
        => Mutate(serviceYear, publisherId, row =>
        {
            row.HelpConversationDate = date;
            // Whitespace-only notes are stored as null so that IsEmpty can treat them as cleared.
            row.HelpConversationNotes = string.IsNullOrWhiteSpace(notes) ? null : notes;
        });

    /// <summary>A row whose fields all return to the defaults is removed,
    /// so clearing everything leaves no annotation behind.</summary>
    private void Mutate(int serviceYear, int publisherId, Action<PioneerAnalysisEntity> apply)
    {
        using var db = _factory.CreateDbContext();
        // Unlike the read paths, these queries track entities, so changes that apply makes to an
        // existing row are saved by SaveChanges without an explicit Update.
        var yearEntity = db.ServiceYears.FirstOrDefault(y => y.Year == serviceYear)
            ?? throw new PioneerAnalysisException($"Rok służbowy {serviceYear} nie istnieje.");
        if (!db.Publishers.Any(p => p.Id == publisherId))
            throw new PioneerAnalysisException("Głosiciel nie istnieje.");

        // One timestamp is taken per call, so a new row gets identical created and updated times.
        var now = DateTime.UtcNow;
        var row = db.PioneerAnalyses.FirstOrDefault(a =>
            a.ServiceYearId == yearEntity.Id && a.PublisherId == publisherId);
        var isNew = row is null;
        row ??= new PioneerAnalysisEntity
        {
            ServiceYearId = yearEntity.Id,
            PublisherId = publisherId,
            CreatedAtUtc = now,
            UpdatedAtUtc = now,
        };

        // The change is applied before the emptiness check so the decision reflects the row's
        // final state.
        apply(row);
        row.UpdatedAtUtc = now;

        // A new row that stays empty is never added, so clearing fields that were never set writes
        // nothing. An existing row that becomes empty is deleted instead of kept with default
        // values.
        if (IsEmpty(row))
        {
            if (!isNew) db.PioneerAnalyses.Remove(row);
        }
        else if (isNew)
        {
            db.PioneerAnalyses.Add(row);
        }

        // This runs in every case; when nothing was added, removed or modified there are no
        // pending changes to write.
        db.SaveChanges();
    }

    /// <summary>
    /// Timestamps and keys are ignored here; only the five reviewer fields decide whether a row is
    /// worth keeping.
    /// </summary>
    private static bool IsEmpty(PioneerAnalysisEntity r) =>
        !r.SpecialConsideration
        && !r.LimitedCircumstances
        && r.StatusOverride is null
        && r.HelpConversationDate is null
        && string.IsNullOrWhiteSpace(r.HelpConversationNotes);
}
