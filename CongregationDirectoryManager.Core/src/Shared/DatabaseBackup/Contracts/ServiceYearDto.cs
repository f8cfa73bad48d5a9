/*
 * One backup row per service year, keyed by Year, which the group, card and attendance rows use in
 * place of database ids. Meeting days are nullable numbers and times are plain strings, with
 * separate January values, and the soft-delete fields carry deleted years into the backup as well.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>One service year of the registry, with its meeting days and times.</summary>
public sealed record ServiceYearDto
{
    public int Year { get; init; }
    public ServiceYearOrigin Origin { get; init; }
    public int? MidweekMeetingDay { get; init; }
    public string? MidweekMeetingTime { get; init; }
    public int? WeekendMeetingDay { get; init; }
    public string? WeekendMeetingTime { get; init; }
    public int? JanuaryMidweekMeetingDay { get; init; }
    public string? JanuaryMidweekMeetingTime { get; init; }
    public int? JanuaryWeekendMeetingDay { get; init; }
    public string? JanuaryWeekendMeetingTime { get; init; }
    public DateTime CreatedAtUtc { get; init; }
    public bool IsDeleted { get; init; }
    public DateTime? DeletedAtUtc { get; init; }
}
