using CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;

/// <summary>
/// EF-Core implementation of <see cref="IMeetingAttendanceService"/> over the
/// <c>MeetingAttendance</c> and <c>MonthlyAttendanceOverride</c> tables.
///
/// A stateless service built on the <c>IDbContextFactory&lt;CdmDbContext&gt;</c>
/// seam, so a fresh short-lived context is opened per call and callers never own
/// unit-of-work state. The service is read-only except for the upsert and delete
/// methods — it holds no lock policy of its own.
/// </summary>
public sealed class EfMeetingAttendanceService : IMeetingAttendanceService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly IMeetingScheduleService _scheduleService;

    /// <summary>
    /// Creates the attendance service.
    /// </summary>
    /// <param name="factory">Registry + attendance DbContext factory.</param>
    /// <param name="scheduleService">
    /// The configured meeting schedule — consulted only by
    /// <see cref="GetMonthMeetings"/> to scaffold a month's expected meetings.
    /// </param>
    public EfMeetingAttendanceService(
        IDbContextFactory<CdmDbContext> factory,
        IMeetingScheduleService scheduleService)
    {
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(scheduleService);

        _factory = factory;
        _scheduleService = scheduleService;
    }

    /// <inheritdoc />
    public IReadOnlyList<MeetingSlot> GetMonthMeetings(int year, int serviceMonthOrdinal)
    {
        // Ordinals are 0–11 within the service year; MonthRange maps each one to its calendar year
        // and month.
        if (serviceMonthOrdinal is < 0 or >= 12)
        {
            throw new ArgumentOutOfRangeException(
                nameof(serviceMonthOrdinal),
                serviceMonthOrdinal,
                "Service-month ordinal must be in 0–11.");
        }

        using CdmDbContext db = _factory.CreateDbContext();

        int? yearId = ResolveYearId(db, year);
        if (yearId is null)
        {
            // A year missing from the registry gives an empty list, not scaffolded blanks, because
            // without a year id nothing can be recorded against those slots.
            return Array.Empty<MeetingSlot>();
        }

        (DateTime monthStart, DateTime monthEnd) = MonthRange(year, serviceMonthOrdinal);

        // The bounds are half-open, so a meeting at midnight on the first day of the next month
        // falls into the next month.
        List<MeetingAttendanceEntity> stored = db.MeetingAttendance
            .AsNoTracking()
            .Where(m => m.ServiceYearId == yearId.Value
                && m.MeetingDate >= monthStart
                && m.MeetingDate < monthEnd)
            .ToList();

        return BuildMonthSlots(stored, year, serviceMonthOrdinal);
    }

    /// <inheritdoc />
    public async Task<MeetingSlot> UpsertMeetingAsync(
        MeetingEditData data,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(data);

        await using CdmDbContext db = await _factory.CreateDbContextAsync(cancellationToken);

        int? yearId = ResolveYearId(db, data.Year);
        if (yearId is null)
        {
            // Writes need a registered year, unlike the reads, which fall back to empty results.
            throw new InvalidOperationException(
                $"Cannot record attendance: service year {data.Year} is not in the registry.");
        }

        // One timestamp is taken so that a new row's CreatedAtUtc and UpdatedAtUtc are identical.
        DateTime now = DateTime.UtcNow;

        // The lookup compares MeetingDate exactly, including the time of day, unlike
        // BuildMonthSlots, which matches on the date alone.
        MeetingAttendanceEntity? existing = await db.MeetingAttendance.FirstOrDefaultAsync(
            m => m.ServiceYearId == yearId.Value
                && m.MeetingType == data.MeetingType
                && m.MeetingDate == data.MeetingDate,
            cancellationToken);

        if (existing is null)
        {
            existing = new MeetingAttendanceEntity
            {
                ServiceYearId = yearId.Value,
                MeetingDate = data.MeetingDate,
                MeetingType = data.MeetingType,
                CreatedAtUtc = now,
            };
            db.MeetingAttendance.Add(existing);
        }

        existing.OnSiteCount = data.OnSiteCount;
        existing.OnlineCount = data.OnlineCount;
        existing.IsCancelled = data.IsCancelled;
        existing.UpdatedAtUtc = now;

        // For a newly added row, the Id returned below is only populated once SaveChangesAsync has
        // run.
        await db.SaveChangesAsync(cancellationToken);

        return new MeetingSlot(
            existing.Id,
            existing.MeetingDate,
            existing.MeetingType,
            existing.OnSiteCount,
            existing.OnlineCount,
            existing.IsCancelled,
            IsRecorded: true);
    }

    /// <inheritdoc />
    public async Task DeleteMeetingAsync(int id, CancellationToken cancellationToken = default)
    {
        await using CdmDbContext db = await _factory.CreateDbContextAsync(cancellationToken);
        // An id with no row is already deleted, so there is nothing to do.
        await db.MeetingAttendance.Where(m => m.Id == id).ExecuteDeleteAsync(cancellationToken);
    }

    /// <inheritdoc />
    public async Task UpsertMonthlyOverrideAsync(
        MonthlyOverrideEditData data,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(data);

        await using CdmDbContext db = await _factory.CreateDbContextAsync(cancellationToken);

        int yearId = ResolveYearId(db, data.Year)
            ?? throw new InvalidOperationException(
                $"Cannot record attendance: service year {data.Year} is not in the registry.");

        DateTime now = DateTime.UtcNow;
        MonthlyAttendanceOverrideEntity? existing = await db.MonthlyAttendanceOverrides.FirstOrDefaultAsync(
            o => o.ServiceYearId == yearId
                && o.MeetingType == data.MeetingType
                && o.ServiceMonth == data.ServiceMonthOrdinal,
            cancellationToken);

        if (existing is null)
        {
            existing = new MonthlyAttendanceOverrideEntity
            {
                ServiceYearId = yearId,
                MeetingType = data.MeetingType,
                ServiceMonth = data.ServiceMonthOrdinal,
                CreatedAtUtc = now,
            };
            db.MonthlyAttendanceOverrides.Add(existing);
        }

        existing.NumberOfMeetings = data.NumberOfMeetings;
        existing.TotalAttendance = data.TotalAttendance;
        existing.UpdatedAtUtc = now;
        await db.SaveChangesAsync(cancellationToken);
    }

    /// <inheritdoc />
    public async Task DeleteMonthlyOverrideAsync(
        int year,
        MeetingType type,
        int serviceMonthOrdinal,
        CancellationToken cancellationToken = default)
    {
        await using CdmDbContext db = await _factory.CreateDbContextAsync(cancellationToken);
        int? yearId = ResolveYearId(db, year);
        if (yearId is null)
        {
            return;
        }

        await db.MonthlyAttendanceOverrides
            .Where(o => o.ServiceYearId == yearId.Value && o.MeetingType == type && o.ServiceMonth == serviceMonthOrdinal)
            .ExecuteDeleteAsync(cancellationToken);
    }

    /// <inheritdoc />
    public MeetingYearSummary BuildYearSummary(int year)
    {
        using CdmDbContext db = _factory.CreateDbContext();

        int? yearId = ResolveYearId(db, year);
        if (yearId is null)
        {
            // An unregistered year still yields twelve blank months with blank totals, so callers
            // can always index all ordinals.
            return EmptyYearSummary(year);
        }

        List<MeetingAttendanceEntity> meetings = db.MeetingAttendance
            .AsNoTracking()
            .Where(m => m.ServiceYearId == yearId.Value)
            .ToList();

        List<MonthlyAttendanceOverrideEntity> overrides = db.MonthlyAttendanceOverrides
            .AsNoTracking()
            .Where(o => o.ServiceYearId == yearId.Value)
            .ToList();

        return MeetingAttendanceSummaryCalculator.BuildYearSummary(year, meetings, overrides);
    }

    /// <inheritdoc />
    public bool IsMonthManual(int year, int serviceMonthOrdinal)
    {
        if (serviceMonthOrdinal is < 0 or >= 12)
        {
            throw new ArgumentOutOfRangeException(
                nameof(serviceMonthOrdinal),
                serviceMonthOrdinal,
                "Service-month ordinal must be in 0–11.");
        }

        using CdmDbContext db = _factory.CreateDbContext();

        int? yearId = ResolveYearId(db, year);
        if (yearId is null)
        {
            return false;
        }

        bool hasOverride = db.MonthlyAttendanceOverrides
            .AsNoTracking()
            .Any(o => o.ServiceYearId == yearId.Value
                && o.ServiceMonth == serviceMonthOrdinal);
        // Without an override the month is never manual, and the second query is skipped.
        if (!hasOverride)
        {
            return false;
        }

        // Manual only while NO in-month MeetingAttendance row exists — a row
        // recorded later supersedes the override. Month bounds are [start, nextStart).
        (DateTime monthStart, DateTime monthEnd) = MonthRange(year, serviceMonthOrdinal);

        // Any in-month row, cancelled or not, ends manual status.
        return !db.MeetingAttendance
            .AsNoTracking()
            .Any(m => m.ServiceYearId == yearId.Value
                && m.MeetingDate >= monthStart
                && m.MeetingDate < monthEnd);
    }

    /// <inheritdoc />
    public int? ResolvePreviousYearWithData(int currentYear)
    {
        using CdmDbContext db = _factory.CreateDbContext();

        // Every registry year strictly before the current year, most recent
        // first; the first one carrying at least one attendance row or one
        // monthly override is returned.
        var candidates = db.ServiceYears
            .AsNoTracking()
            .Where(y => y.Year < currentYear)
            .OrderByDescending(y => y.Year)
            .Select(y => new { y.Id, y.Year })
            .ToList();

        foreach (var candidate in candidates)
        {
            // Each candidate costs up to two queries, and the loop stops at the first year with
            // either attendance rows or overrides, which is the most recent such year.
            bool hasData = db.MeetingAttendance.AsNoTracking().Any(m => m.ServiceYearId == candidate.Id)
                || db.MonthlyAttendanceOverrides.AsNoTracking().Any(o => o.ServiceYearId == candidate.Id);

            if (hasData)
            {
                return candidate.Year;
            }
        }

        // Null means no earlier registered year has any attendance data.
        return null;
    }

    /// <summary>
    /// Builds a month's ordered <see cref="MeetingSlot"/> set from the
    /// scaffolded expected meetings and the persisted rows. A stored row
    /// matches an expected meeting on (date, type); an unmatched row takes
    /// over the nearest still-open expected meeting of its type within six
    /// days, which is then not listed blank. Expected meetings with no row
    /// are inserted blank, and every unmatched row is appended, so a meeting
    /// that ran on a different date than scheduled stays listable and a
    /// never-held meeting stays recordable.
    /// </summary>
    private List<MeetingSlot> BuildMonthSlots(
        IReadOnlyList<MeetingAttendanceEntity> stored,
        int year,
        int serviceMonthOrdinal)
    {
        IReadOnlyList<ScaffoldedMeeting> expected = MeetingScheduleScaffold.ExpectedMeetings(
            _scheduleService.GetSchedule(year),
            year,
            serviceMonthOrdinal);

        // When two stored rows share a calendar date and meeting type (their times of day differ),
        // the most recently updated row represents that (date, type).
        Dictionary<(DateTime Date, MeetingType Type), MeetingAttendanceEntity> storedByKey = stored
            .GroupBy(m => (Date: m.MeetingDate.Date, Type: m.MeetingType))
            .ToDictionary(
                g => g.Key,
                g => g.OrderByDescending(m => m.UpdatedAtUtc).First());

        // Expected meetings that have a stored row on exactly their (date, type).
        HashSet<(DateTime Date, MeetingType Type)> claimed = new();
        foreach (ScaffoldedMeeting meeting in expected)
        {
            (DateTime Date, MeetingType Type) key = (meeting.Date.Date, meeting.MeetingType);
            if (storedByKey.ContainsKey(key))
            {
                claimed.Add(key);
            }
        }

        Dictionary<MeetingType, List<DateTime>> openDatesByType = expected
            .Where(e => !claimed.Contains((e.Date.Date, e.MeetingType)))
            .GroupBy(e => e.MeetingType)
            .ToDictionary(
                g => g.Key,
                g => g.Select(e => e.Date.Date).OrderBy(d => d).ToList());

        // Unmatched rows take over the nearest open expected meeting of their
        // type when it lies within six days.
        HashSet<(DateTime Date, MeetingType Type)> substituted = new();
        // Rows are visited in date order, so when two rows compete for one open date, the earlier
        // row gets it.
        foreach (MeetingAttendanceEntity row in stored
            .Where(m => !claimed.Contains((m.MeetingDate.Date, m.MeetingType)))
            .OrderBy(m => m.MeetingDate))
        {
            if (openDatesByType.TryGetValue(row.MeetingType, out List<DateTime>? openDates) && openDates.Count != 0)
            {
                // MinBy keeps the first minimum, and openDates is ascending, so a tie goes to the
                // earlier date. For example, a row on the 10th with open dates on the 7th and 13th
                // (both 3 days away) takes the 7th.
                DateTime nearest = openDates.MinBy(d => Math.Abs((d - row.MeetingDate.Date).Days));
                // The window is inclusive: a row 6 days from the open date takes it over, and a
                // row 7 days away does not, so that expected meeting stays listed blank.
                if (Math.Abs((nearest - row.MeetingDate.Date).Days) <= 6)
                {
                    // Removing the date means no second row can take over the same expected
                    // meeting.
                    openDates.Remove(nearest);
                    substituted.Add((nearest, row.MeetingType));
                }
            }
        }

        // Expected plus stored is an upper bound on the slot count, because a matched row replaces
        // its expected slot rather than adding one.
        List<MeetingSlot> slots = new(expected.Count + stored.Count);

        foreach (ScaffoldedMeeting slot in expected)
        {
            (DateTime Date, MeetingType Type) key = (slot.Date.Date, slot.MeetingType);
            if (storedByKey.TryGetValue(key, out MeetingAttendanceEntity? row))
            {
                slots.Add(ToSlot(row));
            }
            else if (!substituted.Contains(key))
            {
                slots.Add(new MeetingSlot(
                    0,
                    slot.Date,
                    slot.MeetingType,
                    0,
                    0,
                    false,
                    IsRecorded: false));
            }
        }

        // Rows that match no expected meeting exactly
        // (the caller's month bounds keep this strictly in-month).
        foreach (MeetingAttendanceEntity row in stored)
        {
            // Every unmatched row is listed whether or not it took over an expected meeting, so
            // recorded data is never hidden.
            if (!claimed.Contains((row.MeetingDate.Date, row.MeetingType)))
            {
                slots.Add(ToSlot(row));
            }
        }

        // Expected and appended slots come out of two loops, so this final sort sets the order.
        // Meetings on the same date are ordered by the numeric value of their type.
        return slots
            .OrderBy(s => s.MeetingDate)
            .ThenBy(s => (int)s.MeetingType)
            .ToList();
    }

    private static MeetingSlot ToSlot(MeetingAttendanceEntity row) => new(
        row.Id,
        row.MeetingDate,
        row.MeetingType,
        row.OnSiteCount,
        row.OnlineCount,
        row.IsCancelled,
        IsRecorded: true);

    private static MeetingYearSummary EmptyYearSummary(int year)
    {
        // Ordinals 0–11 follow the same service-month numbering as the rest of the service.
        List<MeetingMonthSummary> months = new(12);
        for (int i = 0; i < 12; i++)
        {
            months.Add(new MeetingMonthSummary(
                i,
                MeetingTypeSummary.Blank,
                MeetingTypeSummary.Blank));
        }

        return new MeetingYearSummary(year, months, MeetingTypeSummary.Blank, MeetingTypeSummary.Blank);
    }

    private static int? ResolveYearId(CdmDbContext db, int year)
    {
        ServiceYearEntity? entity = db.ServiceYears
            .AsNoTracking()
            .FirstOrDefault(y => y.Year == year);

        return entity?.Id;
    }

    /// <summary>
    /// The half-open [monthStart, nextMonthStart) bounds for a service month,
    /// resolved through <see cref="MeetingScheduleScaffold.CalendarMonthOf"/>.
    /// </summary>
    private static (DateTime Start, DateTime End) MonthRange(int year, int serviceMonthOrdinal)
    {
        (int calYear, int calMonth) = MeetingScheduleScaffold.CalendarMonthOf(year, serviceMonthOrdinal);
        // The bounds are built with DateTimeKind.Unspecified and compared directly against the
        // stored MeetingDate values.
        DateTime start = new DateTime(calYear, calMonth, 1);
        return (start, start.AddMonths(1));
    }
}
