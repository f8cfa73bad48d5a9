namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

/// <summary>One meeting the schedule expects on a date; the type keeps two meetings on one day apart.</summary>
public sealed record ScaffoldedMeeting(DateTime Date, MeetingType MeetingType);
