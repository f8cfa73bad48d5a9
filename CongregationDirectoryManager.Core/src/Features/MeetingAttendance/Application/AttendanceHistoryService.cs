using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;

public sealed record AttendanceMonthOption(int Ordinal, string Label);
public sealed record MeetingSlot(int Id, DateTime MeetingDate, MeetingType MeetingType, int OnSiteCount,
                          int OnlineCount, bool IsCancelled, bool IsRecorded)
{
    /// <summary>
    /// Ignores IsCancelled and IsRecorded: 40 on-site plus 12 online always gives 52.
    /// </summary>
    public int Total => OnSiteCount + OnlineCount;
}
