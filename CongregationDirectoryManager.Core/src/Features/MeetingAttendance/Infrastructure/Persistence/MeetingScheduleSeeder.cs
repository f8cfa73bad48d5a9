using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;

/// <summary>
/// Association helper that carries a meeting-day schedule forward from the nearest
/// year that has one to a sibling year with none. A year with any stored schedule
/// signals intent and its (possibly blank) fields are never overwritten.
/// </summary>
internal static class MeetingScheduleSeeder
{
    /// <summary>
    /// Fills <paramref name="target"/>'s meeting-schedule columns from the nearest year
    /// (in <paramref name="candidates"/>) that has a schedule of its own: the most recent
    /// earlier year, else the earliest later one. An earlier year's January–August plan,
    /// or a later year's September–December plan, is applied uniformly to the target.
    /// A year with any stored schedule signals intent and its (possibly blank) fields
    /// are never overwritten. The caller saves; returns whether the target was filled.
    /// </summary>
    public static bool CarryForward(
        ServiceYearEntity target,
        IEnumerable<ServiceYearEntity> candidates)
    {
        ArgumentNullException.ThrowIfNull(target);
        ArgumentNullException.ThrowIfNull(candidates);
        // A target that already has any schedule, even a blank one, is left untouched and reported
        // as not filled.
        if (MeetingSchedule.HasStoredSchedule(target))
        {
            return false;
        }

        ServiceYearEntity? priorYear = null;
        ServiceYearEntity? earliestLaterYear = null;
        foreach (var candidate in candidates)
        {
            // Skips the target itself, any other row for the same year, and years with nothing to
            // copy.
            if (ReferenceEquals(candidate, target) || candidate.Year == target.Year
                || !MeetingSchedule.HasStoredSchedule(candidate))
            {
                continue;
            }

            if (candidate.Year < target.Year)
            {
                // Keeps the latest earlier year; for a 2025 target with 2022 and 2024 candidates,
                // 2024 wins.
                if (priorYear is null || candidate.Year > priorYear.Year)
                {
                    priorYear = candidate;
                }
            }
            else if (earliestLaterYear is null || candidate.Year < earliestLaterYear.Year)
            {
                earliestLaterYear = candidate;
            }
        }

        // An earlier year is preferred over any later one, however far back it is.
        var source = priorYear ?? earliestLaterYear;
        if (source is null)
        {
            // Nothing was changed, so the caller has nothing to save.
            return false;
        }

        var schedule = MeetingSchedule.FromEntity(source);
        // Uses the part of the source plan nearest the target: an earlier year's January–August, a
        // later year's September–December.
        var plan = source.Year < target.Year ? schedule.JanuaryToAugust : schedule.SeptemberToDecember;
        // Only the target is changed in memory; saving is left to the caller.
        MeetingSchedule.Uniform(plan).ApplyTo(target);
        return true;
    }
}
