/*
 * Exports one year's attendance to a destination file path asynchronously, returning a result.
 */
namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure;

public interface IMeetingAttendanceS88ExportService
{
    Task<S88ExportResult> ExportAsync(int year, string destinationFilePath, CancellationToken cancellationToken = default);
}
