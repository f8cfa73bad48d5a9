using Microsoft.EntityFrameworkCore;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared.Persistence;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;

/// <summary>
/// EF implementation of <see cref="IMeetingScheduleService"/>: an intentionally small
/// seam. Reads the year's <see cref="ServiceYearEntity"/> schedule, or the
/// default schedule when that year does not exist, and writes it back to that row.
/// Never reads <see cref="MeetingAttendanceEntity"/> rows.
/// </summary>
public sealed class EfMeetingScheduleService : IMeetingScheduleService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public EfMeetingScheduleService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public MeetingSchedule GetSchedule(int year)
    {
        // Each call opens and disposes its own context, so the service holds no state between
        // calls and no context outlives the read.
        using var db = _factory.CreateDbContext();
        // No tracking is needed because the returned schedule is built from the row and nothing is
        // saved back.
        var target = db.ServiceYears.AsNoTracking().FirstOrDefault(y => y.Year == year);
        if (target is null)
        {
            // A year with no stored row still yields a usable schedule instead of null.
            return MeetingSchedule.Default;
        }
        return MeetingSchedule.FromEntity(target);
    }

    public async Task SetScheduleAsync(int year, MeetingSchedule schedule, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(schedule);
        await using var db = await _factory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        // A schedule is stored on its year's row, so a year missing from the registry cannot hold one.
        var target = await db.ServiceYears.FirstOrDefaultAsync(y => y.Year == year, cancellationToken).ConfigureAwait(false)
            ?? throw new InvalidOperationException($"Service year {year} is not in the registry.");
        schedule.ApplyTo(target);
        await db.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }
}
