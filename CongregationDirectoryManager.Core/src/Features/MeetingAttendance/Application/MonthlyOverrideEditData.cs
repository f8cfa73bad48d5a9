using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;

/// <summary>A manually entered monthly total, keyed by year, meeting type and service-month ordinal.</summary>
public sealed record MonthlyOverrideEditData(
    int Year,
    MeetingType MeetingType,
    int ServiceMonthOrdinal,
    int NumberOfMeetings,
    int TotalAttendance);
