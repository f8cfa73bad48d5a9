/*
 * Gets and asynchronously saves the meeting schedule for a given year.
 */
namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

public interface IMeetingScheduleService
{
    MeetingSchedule GetSchedule(int year);

    Task SetScheduleAsync(int year, MeetingSchedule schedule, CancellationToken cancellationToken = default);
}
