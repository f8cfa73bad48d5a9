/*
 * Immutable backup record holding a year, meeting type and service month with meeting count, total
 * attendance and UTC created and updated times.
 */
using System;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

public sealed record MonthlyAttendanceOverrideDto
{
    public int Year { get; init; }
    public MeetingType MeetingType { get; init; }
    /// <summary>
    /// No range is checked here, so any int is accepted.
    /// </summary>
    public int ServiceMonth { get; init; }
    public int NumberOfMeetings { get; init; }
    public int TotalAttendance { get; init; }
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
}
