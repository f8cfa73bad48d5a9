using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;

/// <summary>
/// User-facing service for meeting attendance: CRUD on meetings plus
/// monthly overrides and the year summary.
/// </summary>
public interface IMeetingAttendanceService
{
    /// <summary>
    /// Months are addressed by service-month ordinal within the year, not by calendar month number.
    /// </summary>
    IReadOnlyList<MeetingSlot> GetMonthMeetings(int year, int serviceMonthOrdinal);

    Task<MeetingSlot> UpsertMeetingAsync(MeetingEditData data, CancellationToken cancellationToken = default);

    Task DeleteMeetingAsync(int id, CancellationToken cancellationToken = default);

    Task UpsertMonthlyOverrideAsync(MonthlyOverrideEditData data, CancellationToken cancellationToken = default);

    /// <summary>
    /// An override is keyed by year, meeting type and service-month ordinal, so deleting one needs
    /// all three.
    /// </summary>
    Task DeleteMonthlyOverrideAsync(
        int year,
        MeetingType type,
        int serviceMonthOrdinal,
        CancellationToken cancellationToken = default);

    MeetingYearSummary BuildYearSummary(int year);

    /// <summary>
    /// Takes the same year and ordinal pair as GetMonthMeetings.
    /// </summary>
    bool IsMonthManual(int year, int serviceMonthOrdinal);

    /// <summary>
    /// Closest prior service year with any stored data; null when none.
    /// </summary>
    int? ResolvePreviousYearWithData(int currentYear);
}
