using CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure;

/// <inheritdoc />
public sealed class MeetingAttendanceS88ExportService : IMeetingAttendanceS88ExportService
{
    private readonly IMeetingAttendanceService _attendance;

    /// <summary>Creates the service over the meeting-attendance read model.</summary>
    public MeetingAttendanceS88ExportService(IMeetingAttendanceService attendance)
    {
        ArgumentNullException.ThrowIfNull(attendance);
        _attendance = attendance;
    }

    /// <inheritdoc />
    public Task<S88ExportResult> ExportAsync(
        int year,
        string destinationFilePath,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrEmpty(destinationFilePath);

        // ExportCore is synchronous, so it runs on the thread pool. A token that is already
        // cancelled here cancels the task before ExportCore starts.
        return Task.Run(() => ExportCore(year, destinationFilePath, cancellationToken), cancellationToken);
    }

    private S88ExportResult ExportCore(int year, string destinationFilePath, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        var current = BuildColumn(year);
        // This is not necessarily year - 1. It is the latest earlier year with data, or null, in
        // which case no previous column is built and column 1 stays blank.
        var previousYear = _attendance.ResolvePreviousYearWithData(year);
        var previous = previousYear is { } previousEndingYear
            ? BuildColumn(previousEndingYear)
            : (S88ExportColumn?)null;

        // This is the last cancellation point. After it the file is written and the write cannot
        // be stopped.
        cancellationToken.ThrowIfCancellationRequested();

        var model = new S88ExportModel(PreviousYear: previous, CurrentYear: current);
        S88DocumentWriter.Write(destinationFilePath, model);

        return new S88ExportResult(destinationFilePath, year, previousYear);
    }

    /// <summary>
    /// Builds one year column. Months with no recorded data stay blank; when the whole year has no data the
    /// year-average totals stay blank as well (rather than being shown as zero).
    /// </summary>
    private S88ExportColumn BuildColumn(int year)
    {
        MeetingYearSummary summary = _attendance.BuildYearSummary(year);

        var months = new List<S88ExportMonth>(summary.Months.Count);
        foreach (MeetingMonthSummary month in summary.Months)
        {
            months.Add(new S88ExportMonth(
                ServiceMonthOrdinal: month.ServiceMonthOrdinal,
                Midweek: ToFigures(month.Midweek),
                Weekend: ToFigures(month.Weekend)));
        }

        return new S88ExportColumn(
            ServiceYearLabel: S88DocumentWriter.FormatServiceYear(year),
            // Blank (null) when there is no data, so the paper form shows a box rather than "0".
            MidweekAverageTotal: summary.MidweekTotals.Average,
            WeekendAverageTotal: summary.WeekendTotals.Average,
            Months: months);
    }

    private static S88ExportMeetingFigures ToFigures(MeetingTypeSummary summary)
    {
        // A meeting type with no data yields Blank, so its month boxes are left empty rather than
        // filled with zeros.
        return summary.HasData
            ? new S88ExportMeetingFigures(
                NumberOfMeetings: summary.NumberOfMeetings,
                TotalAttendance: summary.TotalAttendance,
                AverageEachWeek: summary.Average)
            : S88ExportMeetingFigures.Blank;
    }
}
