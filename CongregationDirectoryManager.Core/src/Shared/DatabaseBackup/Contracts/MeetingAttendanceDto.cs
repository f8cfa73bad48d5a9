/*
 * Immutable record of one meeting's on-site and online counts for a given year, meeting type and
 * date, plus a cancellation flag and timestamps.
 */
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

public sealed record MeetingAttendanceDto
{
    public int Year { get; init; }
    public CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain.MeetingType MeetingType { get; init; }
    public DateTime MeetingDate { get; init; }
    public int OnSiteCount { get; init; }
    public int OnlineCount { get; init; }
    public bool IsCancelled { get; init; }
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
}
