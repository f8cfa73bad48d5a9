using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;

/// <summary>The figures of one meeting to record; a meeting is keyed by year, type and date.</summary>
public sealed record MeetingEditData(
    int Year,
    DateTime MeetingDate,
    MeetingType MeetingType,
    int OnSiteCount,
    int OnlineCount,
    bool IsCancelled);
