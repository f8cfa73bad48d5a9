/*
 * Distinguishes midweek from weekend meetings.
 */
namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

public enum MeetingType
{
    Midweek,
    Weekend,
}
