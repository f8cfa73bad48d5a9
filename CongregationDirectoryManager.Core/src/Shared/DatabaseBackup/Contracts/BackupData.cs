/*
 * Holds every table's rows for one backup as init-only lists that default to empty, so a row set
 * that is never assigned still produces an empty entry. EfDatabaseBackupService.ReadAsync fills it
 * from the database, and Entries pairs each list with its NDJSON entry name in the archive. Rows
 * refer to other rows by values such as the year or the identity hash, never by database ids.
 */
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>The rows of a backup, one list per data entry of the archive.</summary>
public sealed record BackupData
{
    public IReadOnlyList<ServiceYearDto> ServiceYears { get; init; } = [];
    public IReadOnlyList<PublisherDto> Publishers { get; init; } = [];
    public IReadOnlyList<ServiceGroupDto> ServiceGroups { get; init; } = [];
    public IReadOnlyList<ServiceYearCardDto> ServiceYearCards { get; init; } = [];
    public IReadOnlyList<InactiveCardDto> InactiveCards { get; init; } = [];
    public IReadOnlyList<InactiveGroupAssignmentDto> InactiveGroupAssignments { get; init; } = [];
    public IReadOnlyList<PioneerAnalysisDto> PioneerAnalyses { get; init; } = [];
    public IReadOnlyList<MeetingAttendanceDto> MeetingAttendance { get; init; } = [];
    public IReadOnlyList<MonthlyAttendanceOverrideDto> MonthlyAttendanceOverrides { get; init; } = [];
    public IReadOnlyList<CircuitOverseerDto> CircuitOverseer { get; init; } = [];
    public IReadOnlyList<OutsiderDto> Outsiders { get; init; } = [];
    public IReadOnlyList<OutsiderContactPeriodDto> OutsiderContactPeriods { get; init; } = [];
    public IReadOnlyList<TagDto> Tags { get; init; } = [];
    public IReadOnlyList<DocumentDto> Documents { get; init; } = [];
    public IReadOnlyList<ExternalPublisherDto> ExternalPublishers { get; init; } = [];
    public IReadOnlyList<PrisonFacilityDto> PrisonFacilities { get; init; } = [];
}
